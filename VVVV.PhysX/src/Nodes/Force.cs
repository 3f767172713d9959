/*
 * Applies a force to the first actor of a ConvexMesh. The output pin hands out this node itself
 * when connected, and no force is applied while ConvexMesh is still null. Each Evaluate with Apply
 * true converts Direction into a PhysX vector and passes it to that actor's AddForce with the
 * stored force mode.
 */
using System;
using System.ComponentModel.Composition;
using GalreNia.PhysX;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.NonOverlapping;
using VVVV.Utils.VColor;
using VVVV.Utils.VMath;
using Vector3 = SlimDX.Vector3;
using Vector2 = SlimDX.Vector2;
using VVVV.Utils.Graph;
using VVVV.PhysX.Utils;
using VVVV.Utils;
using VVVV.Core.Logging;

namespace VVVV.PhysX.Nodes
{
	#region PluginInfo
	[PluginInfo(Name = "Force",
		 Category = "PhysX",
		 Shortcut = "",
		 Author = "Example Studio",
		 Help = "",
		 AutoEvaluate = false)]
	#endregion PluginInfo
	public class Force : IPluginEvaluate, IDisposable
	{
		internal ConvexMesh ConvexMesh = null;

		#region fields & pins
#pragma warning disable 0649, 0169
		[Input("Direction")]
		Pin<Vector3> inDirection;

		[Input("ForceMode", EnumName = "ForceMode")]
		Pin<GalreNia.PhysX.ForceMode> inForceMode;

		/// <summary>
		/// Has no pin attribute because it arrives through the importing constructor.
		/// </summary>
		Pin<Force> outForce;

		[Input("Apply", IsBang = true)]
		DiffPin<bool> inApply;

		GalreNia.PhysX.ForceMode valForceMode = GalreNia.PhysX.ForceMode.Impulse;
		#endregion fields & pins
		[ImportingConstructor]
		public Force(IPluginHost2 pluginHost, [Output("Force")] Pin<Force> pinForce)
		{
			outForce = pinForce;
			outForce.Connected += new PinConnectionEventHandler(outForce_Connected);
		}

		public void Dispose()
		{

		}

		private void outForce_Connected(object sender, PinConnectionEventArgs args)
		{
			// The node reference is written only when the pin connects, not in Evaluate.
			outForce[0] = this;
		}

		//called when data for any output pin is requested
		public void Evaluate(int SpreadMax)
		{
			if (inApply[0] && ConvexMesh != null) ConvexMesh.phActors[0].AddForce(Conv.SlimDxToPhysXVector3(inDirection[0]), valForceMode);
			// Runs after the force is applied, so a new mode first takes effect on the following
			// Apply.
			if (inForceMode[0] != valForceMode) valForceMode = inForceMode[0];
		}
	}
}
