/*
 * Exercises the navigation types through their public results. It builds an off-mesh area from two
 * links, and fills navigation paths in three ways: from nav-mesh corners, from a complete vertex
 * list, and from a partial list plus an unreachable vertex. Objects come from Scene.Add, private
 * fields are written with Scene.Set, and a path's debug drawing is checked by capturing console
 * output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// The start and end transforms belong to plain new GameObjects rather than Scene.Add, so
        /// Scene.Clear does not destroy them.
        /// </summary>
        private static OffMeshLink Link(Vector3 start, Vector3 end, bool biDirectional)
        {
            OffMeshLink link = Scene.Add<OffMeshLink>("link");
            link.startTransform = new GameObject("start").transform;
            link.startTransform.position = start;
            link.endTransform = new GameObject("end").transform;
            link.endTransform.position = end;
            link.biDirectional = biDirectional;
            return link;
        }

        /// <summary>
        /// Every vertex sits at height 7, so leg lengths come only from x and z, and 7.00 is the y
        /// of each drawn point.
        /// </summary>
        private static PathingNetwork.Vertex Vertex(float x, float z, bool link = false)
        {
            return new PathingNetwork.Vertex(new Vector3(x, 7.0f, z), link);
        }

        [Fact]
        public void OffMeshAreaTakesItsSidesFromTheStartAndEndLinks()
        {
            OffMeshLink start = Link(new Vector3(0, 0, 0), new Vector3(0, 0, 5), true);
            OffMeshLink end = Link(new Vector3(3, 0, 0), new Vector3(3, 0, 5), false);
            OffMeshArea area = Scene.Add<OffMeshArea>("area");
            Scene.Set(area, "m_areaStart", start);
            Scene.Set(area, "m_areaEnd", end);
            Scene.Set(area, "m_areaLinks", new[] { start, end });

            // The start link supplies both left sides and the end link both right sides, so the
            // start link's (0,0,0) and (0,0,5) become StartSideLeft and EndSideLeft.
            Assert.Equal(new Vector3(0, 0, 0), area.StartSideLeft);
            Assert.Equal(new Vector3(3, 0, 0), area.StartSideRight);
            Assert.Equal(new Vector3(0, 0, 5), area.EndSideLeft);
            Assert.Equal(new Vector3(3, 0, 5), area.EndSideRight);
            Assert.Equal(new[] { start, end }, area.Links);
            // Only the start link is bidirectional here, and the area still reports bidirectional.
            Assert.True(area.BiDirectional);
        }

        [Fact]
        public void NavMeshCornersAreLinkCrossingsWhereTheirLinkEntryIsNotNull()
        {
            NavigationPath path = new NavigationPath();
            Vector3[] corners = { new Vector3(0, 0, 0), new Vector3(1, 0, 0) };
            path.InitializeNavMeshPath(corners, new List<NavMeshInfo.OffMeshLinkInfo> { null, new NavMeshInfo.OffMeshLinkInfo() }, NavMeshPathStatus.PathPartial);
            // The corners are stored but give no navigation corners until
            // InitializeNavigationPathClear runs, and the status passed in is kept until then.
            Assert.Empty(path.NavigationCorners);
            Assert.Equal(NavMeshPathStatus.PathPartial, path.Status);

            path.InitializeNavigationPathClear();
            // A corner is a link crossing exactly where its link-info entry is non-null, and this
            // step sets PathComplete.
            Assert.Equal(new[] { false, true }, path.NavigationCorners.ConvertAll(corner => corner.IsNavMeshLink));
            Assert.Equal(NavMeshPathStatus.PathComplete, path.Status);
        }

        [Fact]
        public void CompletePathSumsItsLegsOnTheGround()
        {
            NavigationPath path = new NavigationPath();
            path.InitializeNavigationPathComplete(new List<PathingNetwork.Vertex> { Vertex(0, 0), Vertex(3, 4, true), Vertex(3, 10) });
            // The leg (0,0)->(3,4) is 5 and the leg (3,4)->(3,10) is 6, so the total is 11.
            Assert.Equal(11.0f, path.PathDistance, 3);
            Assert.Equal(NavMeshPathStatus.PathComplete, path.Status);
            Assert.True(path.NavigationCorners[1].IsNavMeshLink);

            StringWriter drawn = new StringWriter();
            Console.SetOut(drawn);
            path.DrawDebug();
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            // Two of the six drawn lines are the path's legs, and the other four are not matched.
            // Console output goes back to standard output before the asserts.
            Assert.Equal(2, drawn.ToString().Split('\n').Count(line => line.StartsWith("line (0.00, 7.00, 0.00) -> (3.00, 7.00, 4.00)") || line.StartsWith("line (3.00, 7.00, 4.00) -> (3.00, 7.00, 10.00)")));
            Assert.Equal(6, drawn.ToString().Split('\n').Count(line => line.StartsWith("line ")));

            path.Clear();
            Assert.Empty(path.NavigationCorners);
            Assert.Equal(0.0f, path.PathDistance);
            Assert.Equal(NavMeshPathStatus.PathInvalid, path.Status);
        }

        [Fact]
        public void PartialPathKeepsTheGapToTheClosestUnreachableVertex()
        {
            NavigationPath path = new NavigationPath();
            path.InitializeNavigationPathPartial(new List<PathingNetwork.Vertex> { Vertex(0, 0), Vertex(2, 0) }, Vertex(5, 4));
            // From the last reachable vertex (2,0) to the unreachable (5,4) is sqrt(3²+4²)=5, and
            // the unreachable position keeps its x and z.
            Assert.Equal(5.0f, path.ClosestPossibleDistance, 3);
            Assert.Equal(new Vector2(5, 4), path.ClosestUnreachablePosition);
            Assert.Equal(NavMeshPathStatus.PathPartial, path.Status);
            Assert.Equal(2, path.NavigationCorners.Count);

            // A partial path with no reachable vertex throws.
            Assert.ThrowsAny<Exception>(() => new NavigationPath().InitializeNavigationPathPartial(new List<PathingNetwork.Vertex>(), Vertex(5, 4)));
        }
    }
}
