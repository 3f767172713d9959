using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SlimDX;
using SlimDX.Direct3D9;
using VVVV.Hosting;
using VVVV.PhysX.Nodes;
using VVVV.PluginInterfaces.V2;

namespace Examples
{
    /// <summary>
    /// vvvv's part for a patch of the VVVV.PhysX nodes: a Scene without its ground plane; a ConvexMesh of two boxes
    /// falling from different heights onto a PolyMesh floor at y = 0.1; a fixed box that the higher box falls
    /// through, watched by a Trigger; a Contact between the higher box and the floor; a Force banged once on the
    /// higher box; a Cloth strip half inside the fixed box and attached to it; a Fluid. Every tenth frame prints the
    /// boxes and the fluid's particles; then come the frames at which the bangs fired and the cloth's vertices.
    /// </summary>
    static class VVVVPhysXExample
    {
        public static void Run()
        {
            Patch patch = new Patch();
            NodeHost scene = patch.Add(typeof(Scene));
            scene.Pin<Pin<bool>>("GroundPlane")[0] = false;

            Vector3[] corners = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
            int[] faces = { 0, 1, 3, 0, 3, 2, 4, 6, 7, 4, 7, 5, 0, 4, 5, 0, 5, 1, 2, 3, 7, 2, 7, 6, 0, 2, 6, 0, 6, 4, 1, 5, 7, 1, 7, 3 };
            NodeHost boxes = patch.Add(typeof(ConvexMesh));
            SetMesh(boxes, corners, faces);
            SetSlices(boxes.Pin<Pin<Matrix>>("Transform"), Translation(1, 6, 0), Translation(-1, 3, 0));

            NodeHost gate = patch.Add(typeof(ConvexMesh));
            SetMesh(gate, corners, faces);
            SetSlices(gate.Pin<Pin<Matrix>>("Transform"), Translation(1, 3.5f, 0));
            gate.Pin<Pin<bool>>("Fixed")[0] = true;

            NodeHost floor = patch.Add(typeof(PolyMesh));
            SetMesh(floor, new[] { new Vector3(-5, 0, -5), new Vector3(5, 0, -5), new Vector3(5, 0, 5), new Vector3(-5, 0, 5) }, new[] { 0, 1, 2, 0, 2, 3 });
            SetSlices(floor.Pin<Pin<Matrix>>("Transform"), Translation(0, 0.1f, 0));

            NodeHost force = patch.Add(typeof(Force));
            force.Pin<Pin<Vector3>>("Direction")[0] = new Vector3(0, 0, 2);
            force.Pin<Pin<GalreNia.PhysX.ForceMode>>("ForceMode")[0] = GalreNia.PhysX.ForceMode.VelocityChange;

            NodeHost contact = patch.Add(typeof(Contact));
            NodeHost trigger = patch.Add(typeof(Trigger));

            NodeHost cloth = patch.Add(typeof(Cloth));
            SetMesh(cloth, Enumerable.Range(0, 8).Select(i => new Vector3(1 + (i / 2) * 0.5f, 3.5f, (i % 2) * 0.5f - 0.25f)).ToArray(), new[] { 0, 1, 3, 0, 3, 2, 2, 3, 5, 2, 5, 4, 4, 5, 7, 4, 7, 6 });
            SetSlices(cloth.Pin<Pin<Matrix>>("Transform"), Translation(0, 0, 0));
            cloth.Pin<Pin<GalreNia.PhysX.ClothFlag>>("Flag")[0] = GalreNia.PhysX.ClothFlag.Gravity;

            NodeHost fluid = patch.Add(typeof(Fluid));

            foreach (NodeHost node in new[] { boxes, gate, floor, cloth, fluid })
                patch.Connect(scene, "Scene", node, "Scene");
            patch.Connect(force, "Force", boxes, "Force");
            patch.Connect(boxes, "Actors", contact, "Actor 1");
            patch.Connect(floor, "Actors", contact, "Actor 2");
            patch.Connect(boxes, "Actors", trigger, "Actor 1");
            patch.Connect(gate, "Actors", trigger, "Actor 2");
            patch.Connect(gate, "Actors", cloth, "AttachActors");

            string[] bangs = { "OnContact", "OnEnter", "OnLeave" };
            NodeHost[] bangNodes = { contact, trigger, trigger };
            List<int>[] fired = bangs.Select(b => new List<int>()).ToArray();
            for (int frame = 1; frame <= 100; frame++)
            {
                if (frame == 80)
                    force.Bang("Apply");
                patch.Frame();
                for (int b = 0; b < bangs.Length; b++)
                    if (bangNodes[b].Output<Pin<bool>>(bangs[b])[0])
                        fired[b].Add(frame);
                if (frame % 10 != 0 && frame != 80)
                    continue;
                Pin<Matrix> transform = boxes.Output<Pin<Matrix>>("Transform");
                Pin<Vector3> velocity = boxes.Output<Pin<Vector3>>("Velocity");
                Pin<Vector3> particles = fluid.Output<Pin<Vector3>>("ParticlePositions");
                Console.WriteLine("frame " + frame + (frame == 80 ? " (Force banged)" : "") + ": " + string.Join("  ", Enumerable.Range(0, transform.SliceCount).Select(i =>
                    "box " + (i + 1) + " at " + Format(transform[i].M41, transform[i].M42, transform[i].M43) + " velocity " + Format(velocity[i].X, velocity[i].Y, velocity[i].Z)))
                    + "  fluid: " + particles.SliceCount + " particles from " + particles.Min(p => p.Y).ToString("0.00") + " to " + particles.Max(p => p.Y).ToString("0.00") + " high");
            }
            for (int b = 0; b < bangs.Length; b++)
                Console.WriteLine(bangs[b] + " fired at frames: " + string.Join(" ", fired[b]));
            // The cloth's vertices as its mesh holds them (positions only, 12 bytes each).
            BinaryReader vertices = new BinaryReader(cloth.Mesh.LockVertexBuffer(LockFlags.None));
            for (int i = 0; i < 8; i++)
                Console.WriteLine("cloth vertex " + i + ": " + Format(vertices.ReadSingle(), vertices.ReadSingle(), vertices.ReadSingle()));
            patch.Delete(trigger);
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
