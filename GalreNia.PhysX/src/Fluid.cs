using System;
using System.Runtime.InteropServices;

namespace GalreNia.PhysX
{
	[Flags]
	public enum FluidFlag
	{
		Visualization = 1,
		Enabled = 8
	}

	/// <summary>
	/// A buffer of particles: the positions and how many there are.
	/// </summary>
	public class ParticleData
	{
		private readonly unsafe NxParticleData* _data;

		internal unsafe ParticleData(NxParticleData* data)
		{
			_data = data;
		}

		public PhysXStream PositionBuffer { get; private set; }

		public unsafe PhysXStream AllocatePositionBuffer<T>(int count) where T : struct
		{
			PositionBuffer = new PhysXStream(count * Marshal.SizeOf(typeof(T)));
			_data->bufferPos = PositionBuffer.Pointer;
			return PositionBuffer;
		}

		public unsafe int NumberOfParticles
		{
			get { return _data->numParticles; }
			set { _data->numParticles = value; }
		}
	}

	/// <summary>
	/// Describes a fluid: its first particles, and the buffer the simulated particles are written to.
	/// </summary>
	public class FluidDescription : IDisposable
	{
		private unsafe NxFluidDesc* _desc;

		public unsafe FluidDescription()
		{
			_desc = NativeMethods.NxFluidDesc_New();
			InitialParticleData = new ParticleData(&_desc->initialParticleData);
			ParticleWriteData = new ParticleData(&_desc->particlesWriteData);
		}

		public unsafe FluidFlag Flags
		{
			get { return (FluidFlag)_desc->flags; }
			set { _desc->flags = (uint)value; }
		}

		public ParticleData InitialParticleData { get; private set; }
		public ParticleData ParticleWriteData { get; private set; }

		internal unsafe NxFluidDesc* UnmanagedPointer
		{
			get { return _desc; }
		}

		public unsafe void Dispose()
		{
			if (_desc != null)
			{
				NxFluidDesc* desc = _desc;
				_desc = null;
				NativeMethods.delete(desc);
			}
		}
	}

	/// <summary>
	/// A fluid in a scene, made by Scene.CreateFluid; its particles are written to ParticleWriteData after each step.
	/// </summary>
	public class Fluid : IDisposable
	{
		private readonly Scene _scene;
		private unsafe NxFluid* _fluid;

		internal unsafe Fluid(Scene scene, NxFluid* fluid, ParticleData particleWriteData)
		{
			_scene = scene;
			_fluid = fluid;
			ParticleWriteData = particleWriteData;
		}

		public ParticleData ParticleWriteData { get; private set; }

		internal unsafe NxFluid* UnmanagedPointer
		{
			get { return _fluid; }
		}

		public unsafe void Dispose()
		{
			if (_fluid != null)
			{
				NxFluid* fluid = _fluid;
				_fluid = null;
				if (_scene.UnmanagedPointer != null)
					NativeMethods.NxScene_releaseFluid(_scene.UnmanagedPointer, fluid);
			}
		}
	}
}
