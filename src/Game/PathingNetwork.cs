using UnityEngine;

namespace Game
{
    /// <summary>
    /// A corner of a navigation path: a position, and whether it crosses an off-mesh link.
    /// </summary>
    public struct PathCorner
    {
        public Vector3 Position;
        public bool IsNavMeshLink;

        public PathCorner(Vector3 position, bool isNavMeshLink)
        {
            Position = position;
            IsNavMeshLink = isNavMeshLink;
        }

        public static implicit operator Vector3(PathCorner corner)
        {
            return corner.Position;
        }
    }

    public class NavMeshInfo
    {
        public class OffMeshLinkInfo
        {
        }
    }

    public class PathingNetwork
    {
        public class Vertex
        {
            public Vertex(Vector3 navMeshPosition, bool isNavMeshLink)
            {
                NavMeshPosition = navMeshPosition;
                IsNavMeshLink = isNavMeshLink;
            }

            public Vector3 NavMeshPosition { get; private set; }

            public bool IsNavMeshLink { get; private set; }

            // The position on the ground plane (x, z).
            public Vector2 Position
            {
                get { return new Vector2(NavMeshPosition.x, NavMeshPosition.z); }
            }
        }
    }
}
