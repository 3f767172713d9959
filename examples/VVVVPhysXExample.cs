using System;
using System.Linq;
using SlimDX;
using VVVV.Hosting;
using VVVV.PhysX.Nodes;
using VVVV.PluginInterfaces.V2;

namespace Examples
{
    /// <summary>
    /// vvvv's part for a patch of the PhysX nodes (009): a Scene without its ground plane, a ConvexMesh of two boxes
    /// falling from different heights onto a PolyMesh floor raised to y = 1, and a Force banged once on the first box.
    /// Each frame's box heights and velocities are printed.
    /// </summary>
    static class VVVVPhysXExample
    {
        public static void Run()
        {
            Patch patch = new Patch();
            NodeHost scene = patch.Add(typeof(Scene));
            scene.Pin<Pin<bool>>("GroundPlane")[0] = false;

            NodeHost boxes = patch.Add(typeof(ConvexMesh));
            Vector3[] corners = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
            SetMesh(boxes, corners, new[] { 0, 1, 3, 0, 3, 2, 4, 6, 7, 4, 7, 5, 0, 4, 5, 0, 5, 1, 2, 3, 7, 2, 7, 6, 0, 2, 6, 0, 6, 4, 1, 5, 7, 1, 7, 3 });
            SetSlices(boxes.Pin<Pin<Matrix>>("Transform"), Translation(-1, 3, 0), Translation(1, 6, 0));

            NodeHost floor = patch.Add(typeof(PolyMesh));
            SetMesh(floor, new[] { new Vector3(-5, 0, -5), new Vector3(5, 0, -5), new Vector3(5, 0, 5), new Vector3(-5, 0, 5) }, new[] { 0, 1, 2, 0, 2, 3 });
            SetSlices(floor.Pin<Pin<Matrix>>("Transform"), Translation(0, 1, 0));

            NodeHost force = patch.Add(typeof(Force));
            force.Pin<Pin<Vector3>>("Direction")[0] = new Vector3(0, 0, 2);
            force.Pin<Pin<GalreNia.PhysX.ForceMode>>("ForceMode")[0] = GalreNia.PhysX.ForceMode.VelocityChange;

            patch.Connect(scene, "Scene", boxes, "Scene");
            patch.Connect(scene, "Scene", floor, "Scene");
            patch.Connect(force, "Force", boxes, "Force");

            for (int frame = 1; frame <= 90; frame++)
            {
                if (frame == 70)
                    force.Bang("Apply");
                patch.Frame();
                Pin<Matrix> transform = boxes.Output<Pin<Matrix>>("Transform");
                Pin<Vector3> velocity = boxes.Output<Pin<Vector3>>("Velocity");
                Console.WriteLine("frame " + frame + (frame == 70 ? " (Force banged)" : "") + ": " + string.Join("  ", Enumerable.Range(0, transform.SliceCount).Select(i =>
                    "box " + (i + 1) + " at " + Format(transform[i].M41, transform[i].M42, transform[i].M43) + " velocity " + Format(velocity[i].X, velocity[i].Y, velocity[i].Z))));
            }
            patch.Delete(scene);
        }

        static string Format(float x, float y, float z) { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")"; }

        static Matrix Translation(float x, float y, float z) { return new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1, M41 = x, M42 = y, M43 = z }; }

        static void SetSlices<T>(Pin<T> pin, params T[] values)
        {
            pin.SliceCount = values.Length;
            for (int i = 0; i < values.Length; i++)
                pin[i] = values[i];
        }

        /// <summary>
        /// Feeds a mesh node's position and index pins, as a mesh node upstream would.
        /// </summary>
        static void SetMesh(NodeHost node, Vector3[] positions, int[] indices)
        {
            SetSlices(node.Pin<Pin<Vector3>>("Mesh Position"), positions);
            SetSlices(node.Pin<Pin<int>>("Mesh Indices"), indices);
            node.SetConnected("Mesh Position");
            node.SetConnected("Mesh Indices");
        }
    }
}
