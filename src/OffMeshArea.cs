using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Describes a crossing area edged by two links. The left side comes from the start link's ends and
/// the right side from the end link's ends.
/// </summary>
public class OffMeshArea : MonoBehaviour
{
    //--For the time being we are going to leave these links here so we can double reference them
    //  in game and to ensure they are setup
    [SerializeField]
    private OffMeshLink m_areaStart;

    [SerializeField]
    private OffMeshLink m_areaEnd;

    [SerializeField]
    private OffMeshLink[] m_areaLinks;

    // ENTITY INTERFACE

    public OffMeshLink[] Links
    {
        get
        {
            return m_areaLinks;
        }
    }

    public Vector3 StartSideLeft
    {
        // Left and right here are taken from which link is used, not worked out from the
        // positions.
        get 
        {
            return m_areaStart.startTransform.position;
        }
    }

    public Vector3 StartSideRight
    {
        get 
        {
            return m_areaEnd.startTransform.position;
        }
    }

    public Vector3 EndSideLeft
    {
        get 
        {
            return m_areaStart.endTransform.position;
        }
    }

    public Vector3 EndSideRight
    {
        get 
        {
            return m_areaEnd.endTransform.position;
        }
    }

    public bool BiDirectional
    {
        // Only the start link's setting is read, so the end link and the other links are assumed
        // to match it.
        get
        {
            return m_areaStart.biDirectional;
        }
    }
}
