/*
 * Runs the VVVV PhysX plugin nodes inside a patch, one frame at a time. The constructor adds a
 * Scene node with its ground plane off and a PolyMesh floor, a 10 by 10 quad lifted to y = 1. Each
 * test wires further mesh, force, contact, trigger, cloth or fluid nodes to the Scene output, sets
 * inputs as pin slices, runs frames, and reads transforms, velocities, actors and shape flags from
 * output pins. The box nodes are ConvexMesh nodes of a unit cube centred on its origin, so a box
 * resting on the floor has its centre at 1.5.
 */
using System.IO;
using System.Linq;
using ClothFlag = GalreNia.PhysX.ClothFlag;
using ForceMode = GalreNia.PhysX.ForceMode;
using ShapeFlag = GalreNia.PhysX.ShapeFlag;
using SlimDX;
using SlimDX.Direct3D9;
using VVVV.Hosting;
using VVVV.PhysX.Nodes;
using VVVV.PluginInterfaces.V2;
using Xunit;

namespace Tests.VVVVPhysX
{
    /// <summary>
    /// The PhysX nodes in a patch: a Scene without its ground plane and a floor quad at y = 1.
    /// </summary>
    public class PhysXNodeTests
    {
        /// <summary>
        /// Bits 0, 1 and 2 of i pick x, y and z as -0.5 or 0.5; corner 5, binary 101, is (0.5,
        /// -0.5, 0.5).
        /// </summary>
        static readonly Vector3[] Corners = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
        /// <summary>
        /// Twelve triangles of corner indices, two for each face of the cube.
        /// </summary>
        static readonly int[] Faces = { 0, 1, 3, 0, 3, 2, 4, 6, 7, 4, 7, 5, 0, 4, 5, 0, 5, 1, 2, 3, 7, 2, 7, 6, 0, 2, 6, 0, 6, 4, 1, 5, 7, 1, 7, 3 };

        readonly Patch patch = new Patch();
        /// <summary>
        /// Every mesh node is linked to scene's Scene output. floor is kept so contacts and
        /// triggers can be wired to it.
        /// </summary>
        readonly NodeHost scene, floor;

        public PhysXNodeTests()
        {
            scene = patch.Add(typeof(Scene));
            // Switched off so the floor quad, not a ground plane at y = 0, holds the boxes.
            scene.Pin<Pin<bool>>("GroundPlane")[0] = false;
            // The quad lies at y = 0 in mesh space, and its one Transform slice, At(0, 1), lifts
            // it to y = 1.
            floor = Mesh(typeof(PolyMesh), new[] { new Vector3(-5, 0, -5), new Vector3(5, 0, -5), new Vector3(5, 0, 5), new Vector3(-5, 0, 5) }, new[] { 0, 1, 2, 0, 2, 3 }, 0, 1);
        }

        /// <summary>
        /// A translation only, in the row-vector layout where M41 and M42 carry x and y; z stays 0.
        /// </summary>
        static Matrix At(float x, float y) { return new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1, M41 = x, M42 = y }; }

        static void Set<T>(Pin<T> pin, params T[] values)
        {
            // The slice count is set first, so each value has a slice to go in.
            pin.SliceCount = values.Length;
            for (int i = 0; i < values.Length; i++)
                pin[i] = values[i];
        }

        // A mesh node in the scene, fed positions and indices, with one slice of its Transform at each (x, y).
        NodeHost Mesh(System.Type type, Vector3[] positions, int[] indices, params float[] at)
        {
            NodeHost node = patch.Add(type);
            Set(node.Pin<Pin<Vector3>>("Mesh Position"), positions);
            Set(node.Pin<Pin<int>>("Mesh Indices"), indices);
            // Both mesh pins are marked connected, as if linked in the patch.
            node.SetConnected("Mesh Position");
            node.SetConnected("Mesh Indices");
            // at is read in pairs, one slice per pair, so (-2, 3, 2, 6) gives boxes at (-2, 3) and
            // (2, 6). An odd last value is ignored.
            Set(node.Pin<Pin<Matrix>>("Transform"), Enumerable.Range(0, at.Length / 2).Select(i => At(at[2 * i], at[2 * i + 1])).ToArray());
            patch.Connect(scene, "Scene", node, "Scene");
            return node;
        }

        NodeHost Boxes(params float[] at) { return Mesh(typeof(ConvexMesh), Corners, Faces, at); }

        void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                patch.Frame();
        }

        /// <summary>
        /// M42 is the y of the slice's transform.
        /// </summary>
        static float Height(NodeHost boxes, int slice) { return boxes.Output<Pin<Matrix>>("Transform")[slice].M42; }
        static Vector3 Velocity(NodeHost boxes, int slice) { return boxes.Output<Pin<Vector3>>("Velocity")[slice]; }

        [Fact]
        public void BoxesFallUnderTheGravityPinAndRestOnTheFloor()
        {
            scene.Pin<Pin<Vector3>>("Gravity")[0] = new Vector3(0, -4, 0);
            NodeHost boxes = Boxes(-2, 3, 2, 6);
            // The assertion below counts thirty steps in these 31 frames: 30 × 1/60 s × 4 m/s² =
            // 2.
            Frames(31);
            // Thirty steps of 1/60 s under 4 m/s².
            Assert.Equal(-2f, Velocity(boxes, 0).Y, 3);
            // The higher box has started to fall, and the lower one has not yet reached its rest
            // height on the floor.
            Assert.True(Height(boxes, 1) < 6 && Height(boxes, 0) > 1.5f);
            Frames(200);
            // After 200 more frames both rest at 1.5, half a unit above the floor at 1, and the
            // second is still.
            Assert.Equal(1.5f, Height(boxes, 0), 3);
            Assert.Equal(1.5f, Height(boxes, 1), 3);
            Assert.Equal(0f, Velocity(boxes, 1).Y);
        }

        [Fact]
        public void FixedKeepsTheBoxesStillAndResetPutsThemBack()
        {
            // Two separate nodes, so Fixed is set for one only. After 40 frames the free box has
            // dropped more than 1 while the fixed one stays at 4.
            NodeHost boxes = Boxes(0, 4), fixedBox = Boxes(3, 4);
            fixedBox.Pin<Pin<bool>>("Fixed")[0] = true;
            Frames(40);
            Assert.Equal(4f, Height(fixedBox, 0), 3);
            Assert.True(Height(boxes, 0) < 3);

            // Reset is a bang. One frame later the box is still, and one frame after that it is
            // back at its Transform height of 4.
            boxes.Bang("Reset");
            Frames(1);
            Assert.Equal(0f, Velocity(boxes, 0).Y);
            Frames(1);
            Assert.Equal(4f, Height(boxes, 0), 2);
        }

        [Fact]
        public void ForceBangChangesTheVelocityByItsMode()
        {
            // Both boxes start resting on the floor at 1.5, so only the force can move them
            // sideways. Mass is set on slice 0 only.
            NodeHost boxes = Boxes(0, 1.5f, 3, 1.5f);
            boxes.Pin<Pin<float>>("Mass")[0] = 4;
            NodeHost force = patch.Add(typeof(Force));
            force.Pin<Pin<Vector3>>("Direction")[0] = new Vector3(8, 0, 0);
            force.Pin<Pin<ForceMode>>("ForceMode")[0] = ForceMode.Impulse;
            patch.Connect(force, "Force", boxes, "Force");
            // Linking the force applies nothing; X velocity stays 0 until Apply is banged.
            Frames(2);
            Assert.Equal(0f, Velocity(boxes, 0).X);

            force.Bang("Apply");
            Frames(1);
            // An impulse of 8 on a mass of 4, on the first box only.
            Assert.Equal(2f, Velocity(boxes, 0).X, 3);
            Assert.Equal(0f, Velocity(boxes, 1).X);
        }

        [Fact]
        public void GravityChangeRebuildsTheSceneAndItsActors()
        {
            NodeHost boxes = Boxes(0, 5);
            Frames(20);
            // The actor wrapper is kept for comparison after the rebuild.
            PhActor before = boxes.Output<Pin<PhActor>>("Actors")[0];

            // A new gravity rebuilds the scene. The old actor is disposed, a new wrapper appears,
            // and the box starts again from its Transform height of 5.
            scene.Pin<Pin<Vector3>>("Gravity")[0] = new Vector3(0, 0, 0.5f);
            Frames(2);
            Assert.True(before.Actor.IsDisposed);
            Assert.NotSame(before, boxes.Output<Pin<PhActor>>("Actors")[0]);
            Assert.Equal(5f, Height(boxes, 0));
            // With gravity along Z only, the height stays 5, and 60 frames of 1/60 s at 0.5 give a
            // Z velocity near 0.5.
            Frames(60);
            Assert.Equal(5f, Height(boxes, 0));
            Assert.Equal(0.5f, Velocity(boxes, 0).Z, 1);
        }

        [Fact]
        public void GroundPlaneSwitchedOnRebuildsTheSceneWithEveryNode()
        {
            // The second box falls beside the floor until the ground plane holds it.
            NodeHost boxes = Boxes(0, 5, 20, 5);
            // Meshes whose Mesh pins are not linked yet have no shape to re-create.
            foreach (System.Type type in new[] { typeof(ConvexMesh), typeof(PolyMesh) })
            {
                NodeHost empty = patch.Add(type);
                Set(empty.Pin<Pin<Matrix>>("Transform"), At(0, 8));
                patch.Connect(scene, "Scene", empty, "Scene");
            }
            Frames(10);
            // Turning the ground plane on after ten frames rebuilds the scene with all these
            // nodes. The box at x = 20 lies outside the floor's -5 to 5 and ends at 0.5 on the
            // ground plane, while the other ends at 1.5 on the floor.
            scene.Pin<Pin<bool>>("GroundPlane")[0] = true;
            Frames(200);
            Assert.Equal(1.5f, Height(boxes, 0), 3);
            Assert.Equal(0.5f, Height(boxes, 1), 3);
            Assert.Equal(0f, Velocity(boxes, 1).Y);
        }

        [Fact]
        public void ConvexMeshWithoutIndicesCreatesNoActors()
        {
            // Only Mesh Position is given and linked. Without indices the node must build no mesh
            // and output no velocity slices.
            NodeHost boxes = patch.Add(typeof(ConvexMesh));
            Set(boxes.Pin<Pin<Vector3>>("Mesh Position"), Corners);
            boxes.SetConnected("Mesh Position");
            Set(boxes.Pin<Pin<Matrix>>("Transform"), At(0, 4));
            patch.Connect(scene, "Scene", boxes, "Scene");
            Frames(3);
            Assert.Null(boxes.Mesh);
            Assert.Equal(0, boxes.Output<Pin<Vector3>>("Velocity").SliceCount);
        }

        [Fact]
        public void ContactFiresWhenTheBoxLandsOnTheFloor()
        {
            NodeHost boxes = Boxes(0, 2);
            NodeHost contact = patch.Add(typeof(Contact));
            patch.Connect(boxes, "Actors", contact, "Actor 1");
            patch.Connect(floor, "Actors", contact, "Actor 2");
            int first = 0;
            // The loop stops at the first frame with OnContact set, or after 40 frames, leaving
            // first at 0 if none fired.
            for (int frame = 1; frame <= 40 && first == 0; frame++)
            {
                patch.Frame();
                if (contact.Output<Pin<bool>>("OnContact")[0])
                    first = frame;
            }
            // The box's bottom falls 0.5 at 9 m/s² in about 0.33 s.
            Assert.InRange(first, 19, 22);
            Assert.Equal(1.5f, Height(boxes, 0), 3);
        }

        [Fact]
        public void ContactWithOneActorMissingRegistersNoPair()
        {
            // The box rests on the floor, which is not given to the Contact.
            NodeHost boxes = Boxes(0, 1.5f);
            NodeHost contact = patch.Add(typeof(Contact));
            patch.Connect(boxes, "Actors", contact, "Actor 1");
            // For ten frames only Actor 1 is set, and OnContact stays false although the box
            // touches the floor.
            for (int frame = 1; frame <= 10; frame++)
            {
                patch.Frame();
                Assert.False(contact.Output<Pin<bool>>("OnContact")[0]);
            }

            // Given the floor the pair fires; with the floor taken away again the pair goes.
            Set(contact.Pin<Pin<PhActor>>("Actor 2"), floor.Output<Pin<PhActor>>("Actors")[0]);
            Frames(2);
            Assert.True(contact.Output<Pin<bool>>("OnContact")[0]);
            // After Actor 2 is cleared, two frames pass before the five frames that are checked.
            Set(contact.Pin<Pin<PhActor>>("Actor 2"), (PhActor)null);
            Frames(2);
            for (int frame = 1; frame <= 5; frame++)
            {
                patch.Frame();
                Assert.False(contact.Output<Pin<bool>>("OnContact")[0]);
            }
        }

        [Fact]
        public void TriggerFiresEnterAndLeaveAsABoxFallsThroughIt()
        {
            // The gate is a fixed box at 3.5, directly below the falling one, spanning 3 to 4.
            NodeHost boxes = Boxes(0, 6), gate = Boxes(0, 3.5f);
            gate.Pin<Pin<bool>>("Fixed")[0] = true;
            NodeHost trigger = patch.Add(typeof(Trigger));
            patch.Connect(boxes, "Actors", trigger, "Actor 1");
            patch.Connect(gate, "Actors", trigger, "Actor 2");
            int enter = 0, leave = 0;
            // The asserts inside the loop reject a second firing, so OnEnter and OnLeave must each
            // be set in exactly one frame.
            for (int frame = 1; frame <= 80; frame++)
            {
                patch.Frame();
                if (trigger.Output<Pin<bool>>("OnEnter")[0]) { Assert.Equal(0, enter); enter = frame; }
                if (trigger.Output<Pin<bool>>("OnLeave")[0]) { Assert.Equal(0, leave); leave = frame; }
            }
            // The falling box touches the gate when its centre is at 4.5 (35 steps) and leaves it below 2.5 (53 steps).
            Assert.Equal(36, enter);
            Assert.Equal(54, leave);

            // Deleting the trigger must clear both trigger flags from the gate's shape.
            patch.Delete(trigger);
            Assert.Equal((ShapeFlag)0, gate.Output<Pin<PhActor>>("Actors")[0].Actor.Shapes[0].Flags & (ShapeFlag.TriggerOnEnter | ShapeFlag.TriggerOnLeave));
        }

        [Fact]
        public void TriggerOnTheFloorIsDeletedWithPlainFloorFlags()
        {
            NodeHost boxes = Boxes(0, 1.5f);
            NodeHost trigger = patch.Add(typeof(Trigger));
            patch.Connect(boxes, "Actors", trigger, "Actor 1");
            patch.Connect(floor, "Actors", trigger, "Actor 2");
            Frames(2);
            // The box already rests on the floor, so OnEnter is set within two frames.
            Assert.True(trigger.Output<Pin<bool>>("OnEnter")[0]);

            patch.Delete(trigger);
            // The floor's shape flags must come back to exactly this set, with no trigger flag
            // left.
            Assert.Equal(ShapeFlag.Visualization | ShapeFlag.ClothTwoWay | ShapeFlag.SoftBodyTwoWay, floor.Output<Pin<PhActor>>("Actors")[0].Actor.Shapes[0].Flags);
        }

        [Fact]
        public void TriggerMovedToAnotherActorGivesTheFirstPlainFlags()
        {
            NodeHost boxes = Boxes(0, 1.5f), gate = Boxes(3, 3.5f);
            NodeHost trigger = patch.Add(typeof(Trigger));
            patch.Connect(boxes, "Actors", trigger, "Actor 1");
            Frames(1);
            // Actor 2 moves from the floor to the gate. The floor's flags must turn plain although
            // the trigger is never deleted.
            Set(trigger.Pin<Pin<PhActor>>("Actor 2"), floor.Output<Pin<PhActor>>("Actors")[0]);
            Frames(1);
            Set(trigger.Pin<Pin<PhActor>>("Actor 2"), gate.Output<Pin<PhActor>>("Actors")[0]);
            Frames(1);
            Assert.Equal(ShapeFlag.Visualization | ShapeFlag.ClothTwoWay | ShapeFlag.SoftBodyTwoWay, floor.Output<Pin<PhActor>>("Actors")[0].Actor.Shapes[0].Flags);
        }

        [Fact]
        public void VvvvMatrixConvertsBackToThePose()
        {
            // A quarter turn about Z with translation (1, 2, 3). Converting it to a VVVV matrix
            // and back must give it exactly.
            GalreNia.PhysX.MathPrimitives.Matrix pose = new GalreNia.PhysX.MathPrimitives.Matrix(0, 1, 0, 0, -1, 0, 0, 0, 0, 0, 1, 0, 1, 2, 3, 1);
            Assert.Equal(pose, VVVV.PhysX.Utils.Conv.VVVVToPhysXMatrix4x4(VVVV.PhysX.Utils.Conv.PhysXToVVVVMatrix4x4(pose)));
        }

        [Fact]
        public void ClothMeshMadeBeforeASceneIsConnected()
        {
            // No Scene link at all, yet two frames must still give the cloth node a mesh.
            NodeHost cloth = patch.Add(typeof(Cloth));
            Set(cloth.Pin<Pin<Vector3>>("Mesh Position"), Corners);
            Set(cloth.Pin<Pin<int>>("Mesh Indices"), Faces);
            cloth.SetConnected("Mesh Position");
            cloth.SetConnected("Mesh Indices");
            Frames(2);
            Assert.NotNull(cloth.Mesh);
        }

        [Fact]
        public void ClothFallsButForTheVerticesAttachedToABox()
        {
            NodeHost gate = Boxes(0, 3);
            gate.Pin<Pin<bool>>("Fixed")[0] = true;
            // A strip from inside the box (x = 0) out to x = 2, at the height of the box's centre.
            NodeHost cloth = Mesh(typeof(Cloth), Enumerable.Range(0, 6).Select(i => new Vector3(i / 2, 3, (i % 2) * 0.5f - 0.25f)).ToArray(), new[] { 0, 1, 3, 0, 3, 2, 2, 3, 5, 2, 5, 4 }, 0, 0);
            // i / 2 is integer division, so the six vertices sit in pairs at x = 0, 1 and 2, with
            // z = ±0.25. The pair at x = 0 lies inside the box, which spans -0.5 to 0.5.
            cloth.Pin<Pin<ClothFlag>>("Flag")[0] = ClothFlag.Gravity;
            patch.Connect(gate, "Actors", cloth, "AttachActors");
            Frames(30);
            // The rebuilt scene gives the box new actors, which the cloth attaches to.
            scene.Pin<Pin<Vector3>>("Gravity")[0] = new Vector3(0, -6, 0);
            Frames(120);
            // Each vertex is read as three floats, x, y and z, and only y is kept. The attached
            // pair must stay at 3, and the four free vertices end on the floor at 1.
            BinaryReader vertices = new BinaryReader(cloth.Mesh.LockVertexBuffer(LockFlags.None));
            float[] heights = Enumerable.Range(0, 6).Select(i => { vertices.ReadSingle(); float y = vertices.ReadSingle(); vertices.ReadSingle(); return y; }).ToArray();
            Assert.Equal(new[] { 3f, 3f, 1f, 1f, 1f, 1f }, heights);
        }

        [Fact]
        public void ClothWithoutAMeshLogsAndCreatesNothing()
        {
            // The indices point past the vertices, so nothing is cooked.
            NodeHost cloth = Mesh(typeof(Cloth), Corners.Take(3).ToArray(), new[] { 0, 1, 7 }, 0, 0);
            cloth.Pin<Pin<ClothFlag>>("Flag")[0] = ClothFlag.Gravity;
            // With bad indices, three frames must log both the mesh cooking error and the cloth
            // creation error to the scene's logger.
            Frames(3);
            Assert.Contains(scene.Logger.Lines, l => l.StartsWith("Error: createMesh"));
            Assert.Contains(scene.Logger.Lines, l => l.StartsWith("Error: NxScene::createCloth"));

            // Its attach pin goes from one live actor to another.
            NodeHost box = Boxes(0, 3);
            // Nothing is asserted from here on; the test passes if moving AttachActors from the
            // box's actor to the floor's runs its frames without throwing.
            Frames(1);
            Set(cloth.Pin<Pin<PhActor>>("AttachActors"), box.Output<Pin<PhActor>>("Actors")[0]);
            Frames(1);
            Set(cloth.Pin<Pin<PhActor>>("AttachActors"), floor.Output<Pin<PhActor>>("Actors")[0]);
            Frames(1);
        }

        [Fact]
        public void FluidParticlesFallAndRestOnTheGround()
        {
            // This test uses the ground plane at y = 0 rather than the floor quad.
            scene.Pin<Pin<bool>>("GroundPlane")[0] = true;
            NodeHost fluid = patch.Add(typeof(Fluid));
            patch.Connect(scene, "Scene", fluid, "Scene");
            Frames(2);
            Pin<Vector3> particles = fluid.Output<Pin<Vector3>>("ParticlePositions");
            // particles is the node's output pin, read again after each run; its highest point now
            // is the reference for the fall.
            float top = particles.Max(p => p.Y);
            Assert.True(particles.SliceCount > 4000);
            Frames(100);
            Assert.True(particles.Max(p => p.Y) < top);
            // The lowest particles must rest exactly on the ground plane at 0.
            Assert.Equal(0f, particles.Min(p => p.Y));

            // The scene is replaced: a new fluid falls in the new one.
            patch.Delete(scene);
            patch.Connect(patch.Add(typeof(Scene)), "Scene", fluid, "Scene");
            Frames(2);
            Assert.Equal(top, particles.Max(p => p.Y), 1);
            Frames(20);
            Assert.True(particles.Max(p => p.Y) < top);
        }
    }
}
