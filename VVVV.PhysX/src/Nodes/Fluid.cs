/*
 * Fills a PhysX fluid in the connected scene with a ball of particles and publishes their
 * simulated positions as an output spread. The node adopts a Scene from its input pin and
 * registers itself in that scene's Fluids list. The Scene node then calls Reset when it rebuilds
 * or resets, and OnSimulateDone after each step. Evaluate creates the fluid once the scene is
 * built, because creation reads scene.phScene.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VColor;
using SlimDX;
using GalreNia.PhysX;
using FluidFlag = GalreNia.PhysX.FluidFlag;

namespace VVVV.PhysX.Nodes
{
    [PluginInfo(Name = "Fluid", Category = "PhysX", Shortcut = "", Author = "Example Studio", Help = "", AutoEvaluate = true)]
    public class Fluid : IPluginEvaluate
    {
        IPluginHost2 host;

        /// <summary>
        /// The scene this node is registered with; the Scene node assigns it again before calling
        /// Reset, since CreateFluid reads its engine scene.
        /// </summary>
        internal Scene scene;
        GalreNia.PhysX.Fluid fluid;
        FluidDescription fluidDesc;


        Pin<Scene> inScene;

        [Input("ParticleCount", IsSingle = true, AsInt = true, DefaultValue = 100)]
        Pin<int> inParticleCount;

        [Output("ParticlePositions")]
        Pin<Vector3> outPositions;
        System.Collections.Generic.List<GalreNia.PhysX.MathPrimitives.Vector3> particlePositions = new System.Collections.Generic.List<GalreNia.PhysX.MathPrimitives.Vector3>();


        [ImportingConstructor()]
        public Fluid(IPluginHost2 pluginHost, [Input("Scene", IsSingle = true)] Pin<Scene> pinScene)
        {
            host = pluginHost;

            inScene = pinScene;
            inScene.Connected += OnInSceneConnected;
            inScene.Disconnected += inScene_Disconnected;
            inScene.Updated += inScene_Updated;
        }

        /// <summary>
        /// Copies the particle positions the engine wrote into the output pin, resizing the pin
        /// only when the count differs; it reads the write buffer that CreateFluid allocated.
        /// </summary>
        internal void OnSimulateDone()
        {
            GalreNia.PhysX.MathPrimitives.Vector3[] pos = fluid.ParticleWriteData.PositionBuffer.GetData<GalreNia.PhysX.MathPrimitives.Vector3>();
            if (pos.Length != outPositions.SliceCount)
                outPositions.SliceCount = pos.Length;
            int ind = 0;
            foreach (GalreNia.PhysX.MathPrimitives.Vector3 item in pos)
            {
                outPositions[ind] = new Vector3(item.X, item.Y, item.Z);
                ind++;
            }
        }

        internal void Reset()
        {
            CreateFluid();
        }

        /// <summary>
        /// Disposes any previous fluid first, so a reset does not leave two fluids in the engine
        /// scene.
        /// </summary>
        void CreateFluid()
        {
            if (fluid != null)
            {
                fluid.Dispose();
                fluid = null;
            }

            fluidDesc = new FluidDescription();
            fluidDesc.Flags = FluidFlag.Visualization | FluidFlag.Enabled;
            particlePositions.Clear();

            GalreNia.PhysX.MathPrimitives.Vector3 offset = new GalreNia.PhysX.MathPrimitives.Vector3(0, 2, 0);
            int numX = 20; int numY = 20; int numZ = 20;
            float spacing = 0.2f;
            // Sphere radius: 20 * 0.2 * 0.5 = 2, so the grid spans 0 to 3.8 on each axis.
            float rad = numX * spacing * 0.5f;
            for (int i = 0; i < numX; i++)
                for (int j = 0; j < numY; j++)
                    for (int k = 0; k < numZ; k++)
                    {
                        GalreNia.PhysX.MathPrimitives.Vector3 pos = new GalreNia.PhysX.MathPrimitives.Vector3(i * spacing, j * spacing, k * spacing);
                        // Keeps grid points strictly closer than rad to (rad, rad, rad); e.g.
                        // (0,0,0) is about 3.46 away and is dropped, while i=j=k=10 gives (2,2,2)
                        // and is kept.
                        if ((pos - new GalreNia.PhysX.MathPrimitives.Vector3(rad, rad, rad)).Length() < rad)
                        {
                            // Moves the ball so its centre (2,2,2) lands on offset, giving a ball
                            // of radius 2 around (0,2,0).
                            pos = pos + offset - new GalreNia.PhysX.MathPrimitives.Vector3(rad, rad, rad);
                            particlePositions.Add(pos);
                        }
                    }
            fluidDesc.InitialParticleData.AllocatePositionBuffer<GalreNia.PhysX.MathPrimitives.Vector3>(particlePositions.Count);
            fluidDesc.InitialParticleData.NumberOfParticles = particlePositions.Count;
            fluidDesc.InitialParticleData.PositionBuffer.SetData<GalreNia.PhysX.MathPrimitives.Vector3>(particlePositions.ToArray());

            // The write buffer is sized to the same particle count; OnSimulateDone reads positions
            // back from it after each step.
            fluidDesc.ParticleWriteData.AllocatePositionBuffer<GalreNia.PhysX.MathPrimitives.Vector3>(particlePositions.Count);
            fluidDesc.ParticleWriteData.NumberOfParticles = particlePositions.Count;
            fluidDesc.ParticleWriteData.PositionBuffer.SetData<GalreNia.PhysX.MathPrimitives.Vector3>(particlePositions.ToArray());

            fluid = scene.phScene.CreateFluid(fluidDesc);
        }

        void OnInSceneConnected(object sender, PinConnectionEventArgs e)
        {
            scene = null;
        }

        /// <summary>
        /// Adopts the first non-null scene and registers once; while scene is set, further updates
        /// are ignored, and a new connection clears scene so the next update adopts again.
        /// </summary>
        void inScene_Updated(object sender, EventArgs args)
        {
            if (inScene[0] != null)
            {
                if (scene == null)
                {
                    scene = inScene[0];
                    scene.Fluids.Add(this);
                }
            }
        }

        void inScene_Disconnected(object sender, PinConnectionEventArgs args)
        {
            // Unregisters so the scene stops stepping and resetting this node, and drops the fluid
            // so the next scene gets a new one.
            if (scene != null) scene.Fluids.Remove(this);
            scene = null;
            if (fluid != null)
            {
                fluid.Dispose();
                fluid = null;
            }
        }

        /// <summary>
        /// Waits while the adopted scene is not built; otherwise creates the fluid on the first
        /// evaluate that has a connected pin and a scene, which also rebuilds it after a disconnect
        /// dropped it.
        /// </summary>
        public void Evaluate(int SpreadMax)
        {
            if (scene != null)
            {
                if (!scene.IsInit)
                {
                    return;
                }
            }
            if (fluid == null)
            {
                if (inScene.PluginIO.IsConnected && scene != null)
                {
                    CreateFluid();
                }
            }
        }
    }
}
