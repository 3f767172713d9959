/*
 * Watches two PhysX actors and fires a one-frame bang when the scene reports contact between them.
 * Each Evaluate first compares the actor inputs with the stored actors, and on any change it
 * removes the old ContactReportPair from the scene's contact report list. Once both actors are set
 * and not disposed, it registers a new pair, sets the pair flags from the contact type input and
 * subscribes to the pair's OnContact event. The event handler only raises a flag, and the
 * following Evaluate turns that flag into the output bang.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using GalreNia.PhysX;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.NonOverlapping;
using VVVV.Utils.VColor;
using VVVV.Utils.VMath;
using Vector3 = SlimDX.Vector3;
using Vector2 = SlimDX.Vector2;
using VVVV.Utils.Graph;

namespace VVVV.PhysX.Nodes
{
	#region PluginInfo
	[PluginInfo(Name = "Contact",
		 Category = "PhysX",
		 Shortcut = "",
		 Author = "Example Studio",
		 Help = "",
		 AutoEvaluate = true)]
	#endregion PluginInfo
	public class Contact : IPluginEvaluate
	{
		/// <summary>
		/// Taken from whichever changed actor has a scene and a live actor; it is kept when an
		/// actor input goes null, so the unregister step still has a scene to remove from.
		/// </summary>
		Scene scene = null;

		PhActor actor1 = null;
		PhActor actor2 = null;

		/// <summary>
		/// Non-null only while a pair sits in the scene's ContactPairs; resetting it to null is
		/// what lets the Register step run again.
		/// </summary>
		ContactReportPair contReportPair = null;
		GalreNia.PhysX.ContactPairFlag contType = GalreNia.PhysX.ContactPairFlag.All;
		#region fields & pins
#pragma warning disable 0649, 0169
		[Input("Actor 1")]
		Pin<PhActor> inActor1;
		[Input("Actor 2")]
		Pin<PhActor> inActor2;

		[Input("ContactType", EnumName = "ContactPairFlag", IsSingle = true, DefaultEnumEntry = "All")]
		Pin<GalreNia.PhysX.ContactPairFlag> inContactType;

		[Output("OnContact", IsSingle = true, IsBang = true)]
		Pin<bool> outOnContact;

		/// <summary>
		/// Set by the event handler between evaluations and consumed by the next Evaluate.
		/// </summary>
		bool pOnContact = false;
		internal bool pIsReg = false;
		#endregion fields & pins

		#region constructor/destructor
		public Contact()
		{
		}
		#endregion constructor/destructor

		//called when data for any output pin is requested
		public void Evaluate(int SpreadMax)
		{
			// True when either actor input differs from the stored actor, which forces the current
			// pair to be dropped.
			bool reg = false;

			#region Actor Register Actor
			// A change on either actor input drops the old pair below; an actor that belongs to a
			// scene and is not disposed gives the scene for the new one.
			if (inActor1[0] != actor1)
			{
				actor1 = inActor1[0];
				reg = true;

				if (actor1 != null)
				{
					if (actor1.Scene != null && !actor1.Actor.IsDisposed)
					{
						scene = actor1.Scene;
					}
				}
			}

			if (inActor2[0] != actor2)
			{
				actor2 = inActor2[0];
				reg = true;

				if (actor2 != null)
				{
					if (actor2.Scene != null && !actor2.Actor.IsDisposed)
					{
						scene = actor2.Scene;
					}
				}
			}

			if (reg)
			{
				#region Unregister
				if (contReportPair != null)
				{
					if (scene.contactReport.ContactPairs.Contains(contReportPair))
					{
						scene.contactReport.ContactPairs.Remove(contReportPair);
					}

					contReportPair = null;
					pIsReg = false;
				}
				#endregion Unregister
			}
			#endregion Actor Register Actor

			#region Contact Reports
			if (scene != null)
			{
				#region Register
				// If either actor is disposed, the pair stays null and registration is retried on
				// every later frame until both are live.
				if ((actor1 != null && actor2 != null) && contReportPair == null)
				{
					if (!actor1.Actor.IsDisposed && !actor2.Actor.IsDisposed)
					{
						contReportPair = new ContactReportPair(actor1.Actor, actor2.Actor);
						contReportPair.Contact = this;

						pIsReg = false;

						scene.contactReport.ContactPairs.Add(contReportPair);
						scene.phScene.SetActorPairFlags(actor1.Actor, actor2.Actor, inContactType[0]);

						contReportPair.OnContact += new EventHandler(contReportPair_OnContact);
						pIsReg = true;
					}
				}
				#endregion Register
			}
			#endregion Contact Reports

			#region ContactTypeChange
			// A changed contact type re-flags the existing actor pair without re-registering it.
			if (inContactType[0] != contType)
			{
				contType = inContactType[0];

				if (scene != null && actor1 != null && actor2 != null)
				{
					scene.phScene.SetActorPairFlags(actor1.Actor, actor2.Actor, contType);
				}
			}
			#endregion ContactTypeChange

			#region ContactThrow
			// Contact reported before frame N gives true at frame N and false at frame N+1, so the
			// output is high for a single frame.
			if (pOnContact)
			{
				outOnContact[0] = true;
				pOnContact = false;
			}
			else if (outOnContact[0]) outOnContact[0] = false;
			#endregion ContactThrow
		}

		private void contReportPair_OnContact(object sender, EventArgs e)
		{
			pOnContact = true;
		}
	}
}
