using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Holds one route as corner lists plus status, total length and partial-route closeness. Call
    /// Clear before reusing an instance, since the Initialize methods append to the lists and add
    /// to the distance.
    /// </summary>
    public class NavigationPath
    {
        #region Private Data Members
        //--Navmesh information
        private readonly List<PathCorner> m_navMeshCorners = new List<PathCorner>( 20  );

        //--This is our actual navigation path which is entirely made up of PathingNetwork vertices.  This encompasses the entire path
        //  even if it is a partial path
        private readonly List<PathCorner> m_navigationCorners = new List<PathCorner>( 20  );

        //--These are computed values at initialization time that help to identify how the navigation behaved
        private NavMeshPathStatus m_navigationPathStatus;
        private Vector2 m_closestUnreachablePosition;
        private float m_closestPossibleDistance;
        private float m_pathDistance;
        #endregion

        #region Constructors
        public NavigationPath()
        {
            // Starts invalid with empty lists and zero distances until one of the Initialize
            // methods runs.
            Clear();
        }
        #endregion

        #region Properties
        public List<PathCorner> NavigationCorners
        {
            get { return m_navigationCorners; }
        }

        public NavMeshPathStatus Status
        {
            get { return m_navigationPathStatus; }
        }

        public Vector2 ClosestUnreachablePosition
        {
            get { return m_closestUnreachablePosition; }
        }

        public float ClosestPossibleDistance
        {
            get { return m_closestPossibleDistance; }
        }

        public float PathDistance
        {
            get { return m_pathDistance; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clears all internal path points
        /// </summary>
        public void Clear()
        {
            m_navMeshCorners.Clear();
            m_navigationCorners.Clear();
            m_navigationPathStatus = NavMeshPathStatus.PathInvalid;
            m_pathDistance = 0.0f;

            m_closestPossibleDistance = 0.0f;
            // Only x and y are kept when the Vector3 is assigned to this Vector2 field.
            m_closestUnreachablePosition = Vector3.zero;
        }

        /// <summary>
        /// In event that we don't have any network, we can add the path straight out of the navmesh system.
        /// </summary>
        /// <param name="corners">The navmesh path corners</param>
        public void InitializeNavMeshPath( IList<Vector3> corners, List<NavMeshInfo.OffMeshLinkInfo> cornersLink, NavMeshPathStatus status )
        {
            // Each corner is read together with the link entry at the same index, so cornersLink
            // needs at least as many entries as corners. A null entry marks an ordinary corner and
            // anything else marks a link crossing.
            int count = corners.Count;
            for ( int i = 0; i < count; ++i )
            {
                m_navMeshCorners.Add( new PathCorner( corners[i], ( cornersLink[i] == null ) == false ) );
            }

            m_navigationPathStatus = status;
        }

        /// <summary>
        /// Initializes a 'complete' navigation path that was found and computed by a positive navigation calculation.
        /// We can also assume the path is valid
        /// </summary>
        /// <param name="corners"></param>
        public void InitializeNavigationPathComplete( List<PathingNetwork.Vertex> corners )
        {
            // Corners are appended, so a path that was not cleared first ends up with both sets
            // joined together.
            int count = corners.Count;
            for ( int i = 0; i < count; ++i )
            {
                m_navigationCorners.Add( new PathCorner( corners[i].NavMeshPosition, corners[i].IsNavMeshLink ) );
            }

            //--Pre-compute path distances
            for ( int i = 1; i < m_navigationCorners.Count; ++i )
            {
                m_pathDistance += Onyx.Math.Distance2D( m_navigationCorners[i -1], m_navigationCorners[i] );
            }

            m_navigationPathStatus = NavMeshPathStatus.PathComplete;
        }

        /// <summary>
        /// Initializes a partial path - where part of a path may or may not be valid to travel upon.
        /// </summary>
        /// <param name="corners">The list of corners that are considered valid and usable for navigation</param>
        /// <param name="closestUnreachableVertex">The closest unreachable vertex (as noted by the network path finder)</param>
        public void InitializeNavigationPathPartial( List<PathingNetwork.Vertex> corners, PathingNetwork.Vertex closestUnreachableVertex )
        {
            // Unlike the complete case, PathDistance is not summed here and stays at whatever it
            // held before.
            int count = corners.Count;
            for ( int i = 0; i < count; ++i )
            {
                m_navigationCorners.Add( new PathCorner( corners[i].NavMeshPosition, corners[i].IsNavMeshLink ) );
            }

            m_closestUnreachablePosition = closestUnreachableVertex.Position;

            // Throws when corners is empty, so a partial path needs at least one reachable corner.
            Vector2 lastPathPosition = corners[corners.Count - 1].Position;
            // Straight-line gap from the last reachable corner to the unreachable vertex. For
            // example, (2,0) to (5,4) gives 5.
            m_closestPossibleDistance = ( lastPathPosition - closestUnreachableVertex.Position ).magnitude;

            m_navigationPathStatus = NavMeshPathStatus.PathPartial;
        }

        /// <summary>
        /// Initializes a 'clear' navigation path by taking the computed common path corners from the NavMesh.
        /// This generally means we are in the same cell on the same area and there are no obstacles in the way.
        /// </summary>
        public void InitializeNavigationPathClear()
        {
            // Reuses the corners stored by InitializeNavMeshPath, so that method must run first or
            // the path stays empty while still reporting complete. PathDistance is not computed
            // here.
            m_navigationCorners.AddRange( m_navMeshCorners );
            m_navigationPathStatus = NavMeshPathStatus.PathComplete;
        }

        public void DrawDebug()
        {
            // Starts at 1 so each arrow joins a corner to the one before it.
            for ( int i = 1; i < m_navigationCorners.Count; ++i )
            {
                GUIHelper.DrawArrow( m_navigationCorners[i - 1], m_navigationCorners[i], Color.white );
            }
        }
        #endregion
    }
}
