/*
 * Watches two PhysX actors and pulses single-frame outputs when their first shapes begin or stop
 * overlapping. Evaluate tracks changes on both actor inputs. When an input changes to an actor
 * that has a scene, it makes the second actor's first shape an enter/leave trigger, enables
 * reporting for the pair and registers a new TriggerReportPair with that scene's trigger report.
 * The pair's Enter and Leave events only set flags, which the next Evaluate turns into one-frame
 * outputs. Deleting the node restores the shape flags and removes the registration.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VColor;
using VVVV.Utils.VMath;
using VVVV.Core;
using VVVV.Core.Logging;

using GalreNia.PhysX;

#endregion

namespace VVVV.PhysX.Nodes
{
	[PluginInfo(Name = "Trigger", Category = "PhysX", Shortcut = "", Author = "Northwind Works", Help = "", AutoEvaluate = true)]
	public class Trigger : IPluginEvaluate, IQueryDelete
	{
		#region Node Members

		[Input("Actor 1")]
		private Pin<PhActor> inActor1;

		[Input("Actor 2")]
		private Pin<PhActor> inActor2;

		[Output("OnEnter", IsSingle = true, IsBang = true)]
		private Pin<bool> outOnEnter;

		[Output("OnLeave", IsSingle = true, IsBang = true)]
		private Pin<bool> outOnLeave;

		Scene scene;
		PhActor actor1, actor2;
		TriggerReportPair trReportPair;
		bool pOnEnter = false, pOnLeave = false;

		#endregion
		#region Evaluate

		public void Evaluate(int SpreadMax)
		{

			// Set only when an input changed to an actor that has a scene; it triggers building a
			// fresh report pair.
			bool check = false;


			if (inActor1[0] != actor1)
			{
				actor1 = inActor1[0];

				if (actor1 != null)
				{
					if (actor1.Scene != null)
					{
						scene = actor1.Scene;
						check = true;
					}
				}


			}


			if (inActor2[0] != actor2)
			{
				// The previous actor's first shape is given back fixed flags, as when the input
				// goes null.
				if (actor2 != null && trReportPair != null && !actor2.pActor.IsDisposed)
					actor2.pActor.Shapes[0].Flags = ShapeFlag.Visualization | ShapeFlag.ClothTwoWay | ShapeFlag.SoftBodyTwoWay;
				actor2 = inActor2[0];

				if (actor2 != null)
				{
					if (actor2.Scene != null)
					{
						scene = actor2.Scene;
						check = true;
					}
				}
			}


			// With either actor missing no pair can exist, so any pending rebuild is cancelled and
			// the current pair is removed from the last scene seen.
			if (actor1 == null || actor2 == null)
			{
				check = false;

				if (trReportPair != null)
				{
					if (actor2 != null)
					{
						actor2.pActor.Shapes[0].Flags = ShapeFlag.Visualization | ShapeFlag.ClothTwoWay | ShapeFlag.SoftBodyTwoWay;
					}
					if (scene.triggerReport.TriggerReportPairs.Contains(trReportPair))
					{
						scene.triggerReport.TriggerReportPairs.Remove(trReportPair);
					}
					trReportPair = null;
				}

			}



			if (check)
			{

				// The old pair is removed before a new one is built, so this node never leaves two
				// pairs in the scene's list.
				if (trReportPair != null)
				{

					if (scene.triggerReport.TriggerReportPairs.Contains(trReportPair))
					{
						scene.triggerReport.TriggerReportPairs.Remove(trReportPair);
					}
					trReportPair = null;
				}

				// OR keeps the shape's existing flags and adds the trigger bits.
				actor2.pActor.Shapes[0].Flags |= ShapeFlag.TriggerOnEnter | ShapeFlag.TriggerOnLeave;

				scene.phScene.SetActorPairFlags(actor1.pActor, actor2.pActor, ContactPairFlag.All);
				trReportPair = new TriggerReportPair(actor1.pActor.Shapes[0], actor2.pActor.Shapes[0]);

				trReportPair.Enter += new EventHandler(trReportPair_Enter);
				trReportPair.Leave += new EventHandler(trReportPair_Leave);

				scene.triggerReport.TriggerReportPairs.Add(trReportPair);

			}


			// An Enter event between evaluations makes this frame output true; the next frame
			// without a new event sets it back to false.
			if (pOnEnter)
			{
				outOnEnter[0] = true;
				pOnEnter = false;
			}
			else if (outOnEnter[0])
			{
				outOnEnter[0] = false;
			}


			if (pOnLeave)
			{
				outOnLeave[0] = true;
				pOnLeave = false;
			}
			else if (outOnLeave[0])
			{
				outOnLeave[0] = false;
			}


		}

		/// <summary>
		/// Several events between two evaluations collapse into one pulse, since these handlers
		/// only set a flag.
		/// </summary>
		void trReportPair_Leave(object sender, EventArgs e)
		{
			pOnLeave = true;
		}

		void trReportPair_Enter(object sender, EventArgs e)
		{
			pOnEnter = true;
		}
		#endregion

		#region IQueryDelete Members

		public bool DeleteMe()
		{
			if (trReportPair != null)
			{
				// Restores plain shape flags, then rebuilds Actor 2's actors from its convex mesh,
				// where it has one, before the pair is dropped.
				actor2.pActor.Shapes[0].Flags = ShapeFlag.Visualization | ShapeFlag.ClothTwoWay | ShapeFlag.SoftBodyTwoWay;
				scene.phScene.SetActorPairFlags(actor1.pActor, actor2.pActor, ContactPairFlag.Ignore);
				actor2.convexMesh?.CreateActors();

				if (scene.triggerReport.TriggerReportPairs.Contains(trReportPair))
				{
					scene.triggerReport.TriggerReportPairs.Remove(trReportPair);
				}

				trReportPair = null;
			}
			// Always returns true, so deletion is never refused.
			return true;
		}

		#endregion
	}

}
