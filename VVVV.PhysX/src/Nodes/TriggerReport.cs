/*
 * Turns PhysX trigger callbacks into .NET Enter and Leave events for registered shape pairs.
 * OnTrigger scans TriggerReportPairs and raises the event on each pair whose shapes match, in
 * either order; other statuses raise nothing.
 */
#region usings
using System;
using System.ComponentModel.Composition;

using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VMath;
using VVVV.Core.Logging;

using GalreNia.PhysX;
#endregion usings

namespace VVVV.PhysX.Nodes
{
	/// <summary>
	/// Holds one shape pair and the events raised when the trigger reports that pair.
	/// </summary>
	public class TriggerReportPair
	{
	   public event EventHandler Enter;
	   public event EventHandler Leave;

		internal Shape shape1;
		internal Shape shape2;

		public TriggerReportPair(Shape sh1, Shape sh2)
		{
			this.shape1 = sh1;
			this.shape2 = sh2;
		}

		internal void RaiseEnter()
		{
			if (this.Enter != null)
			{
				this.Enter(this, EventArgs.Empty);
			}
		}
		internal void RaiseLeave()
		{
			if (this.Leave != null)
			{
				this.Leave(this, EventArgs.Empty);
			}
		}
	}

	public class TriggerReport : UserTriggerReport
	{
		/// <summary>
		/// Pairs that OnTrigger checks; null entries are skipped, and a pair added twice fires
		/// twice.
		/// </summary>
		internal System.Collections.Generic.List<TriggerReportPair> TriggerReportPairs = new System.Collections.Generic.List<TriggerReportPair>();
		
		public TriggerReport()
		{
		}
		
		public override void OnTrigger(Shape sh1, Shape sh2, TriggerFlag status)
		{
			foreach (var pair in this.TriggerReportPairs)
			{
				if (pair != null)
				{
					// Shapes are compared by reference, accepting either argument order.
					if (sh1 == pair.shape1 && sh2 == pair.shape2)
					{
						if (status == TriggerFlag.Enter)
						{
							pair.RaiseEnter();
						}
						else if (status == TriggerFlag.Leave)
						{
							pair.RaiseLeave();
						}
					}
					else if (sh1 == pair.shape2 && sh2 == pair.shape1)
					{
						if (status == TriggerFlag.Enter)
						{
							pair.RaiseEnter();
						}
						else if (status == TriggerFlag.Leave)
						{
							pair.RaiseLeave();
						}
					}
				}
			}
		}
	}
}
