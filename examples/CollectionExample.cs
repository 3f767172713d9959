/*
 * Writes SDK messages to the console through PhysXExample, which serves as the output stream. Two
 * box actors share one cooked convex mesh. The first scene is disposed before the file is loaded,
 * so the second scene receives its actors only from the saved collection. An actor's position is
 * read from the translation row of its pose, M41 to M43.
 */
using System;
using GalreNia.PhysX;
using GalreNia.PhysX.MathPrimitives;
using GalreNia.PhysX.Utilities;

namespace Examples
{
    /// <summary>
    /// GalreNia.PhysX collections: a scene with two boxes at different heights is extracted into a collection,
    /// saved to FILE (collection.xml by default), loaded back, instantiated into a new scene and stepped; the poses
    /// of the new scene's actors are printed.
    /// </summary>
    static class CollectionExample
    {
        public static void Run(string file)
        {
            PhysXExample output = new PhysXExample();
            using (Core core = new Core(new CoreDescription(), output))
            {
                using (Scene scene = core.CreateScene(new SceneDescription { Gravity = new Vector3(0, -9.81f, 0), GroundPlaneEnabled = true }))
                {
                    ConvexMesh mesh = PhysXExample.Box(core, output);
                    for (int i = 0; i < 2; i++)
                    {
                        ActorDescription description = new ActorDescription { BodyDescription = new BodyDescription(1) };
                        description.Shapes.Add(new ConvexShapeDescription(mesh));
                        // The translation row gives (2i, 2 + 3i, 0): i = 0 places a box at (0, 2,
                        // 0), and i = 1 at (2, 5, 0).
                        scene.CreateActor(description).GlobalPose = new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 2 * i, 2 + 3 * i, 0, 1);
                    }
                    using (PhysicsCollection collection = Utilities.ExtractCollectionFromScene(scene))
                        Console.WriteLine("saved to " + file + ": " + Utilities.SaveCollection(collection, file, UtilitiesFileType.Xml));
                }

                using (PhysicsCollection loaded = Utilities.LoadCollection(file, UtilitiesFileType.Xml))
                using (Scene scene = core.CreateScene(new SceneDescription { Gravity = new Vector3(0, -9.81f, 0), GroundPlaneEnabled = true }))
                {
                    // GetSceneName(0) expects the file to hold at least one scene.
                    Console.WriteLine("loaded " + loaded.GetSceneCount() + " scene(s): " + loaded.GetSceneName(0));
                    loaded.InstantiateCollection(core, scene);
                    // Positions are printed before each batch of 20 steps, so the labels 0, 20, 40
                    // and 60 match the steps already taken; the last 20 steps are run but not
                    // printed.
                    for (int step = 0; step <= 60; step += 20)
                    {
                        foreach (Actor actor in scene.Actors)
                            Console.WriteLine("step " + step + ": actor at (" + actor.GlobalPose.M41.ToString("0.00") + ", " + actor.GlobalPose.M42.ToString("0.00") + ", " + actor.GlobalPose.M43.ToString("0.00") + ")");
                        for (int i = 0; i < 20; i++)
                        {
                            scene.Simulate(1 / 60f);
                            // Blocks until the whole step has finished, so the poses read next are
                            // current.
                            scene.FetchResults(SimulationStatus.AllFinished, true);
                        }
                    }
                }
            }
        }
    }
}
