using System;

namespace GalreNia.PhysX
{
	[Flags]
	public enum ContactPairFlag
	{
		Ignore = 1,
		OnStartTouch = 2,
		OnEndTouch = 4,
		OnTouch = 8,
		OnImpact = 16,
		OnRoll = 32,
		OnSlide = 64,
		All = OnStartTouch | OnEndTouch | OnTouch | OnImpact | OnRoll | OnSlide
	}

	public enum TriggerFlag
	{
		Enter = 1,
		Leave = 2
	}

	/// <summary>
	/// The two actors of a reported contact.
	/// </summary>
	public class ContactPair
	{
		internal ContactPair(Actor actorA, Actor actorB)
		{
			ActorA = actorA;
			ActorB = actorB;
		}

		public Actor ActorA { get; private set; }
		public Actor ActorB { get; private set; }
	}

	/// <summary>
	/// Told by the scene, during the step, of contacts between actor pairs that asked for them.
	/// </summary>
	public abstract class UserContactReport : IDisposable
	{
		private unsafe NxUserContactReport* _report;
		// Kept so that the callback the native report holds stays alive as long as this object.
		private readonly NxContactNotifyCallback _onContactNotify;

		protected unsafe UserContactReport()
		{
			_onContactNotify = (a, b, events) => OnContactNotify(new ContactPair(Actor.FromUnmanagedPointer(a), Actor.FromUnmanagedPointer(b)), (ContactPairFlag)events);
			_report = NativeMethods.NxUserContactReport_New(_onContactNotify);
		}

		public abstract void OnContactNotify(ContactPair contactInformation, ContactPairFlag events);

		internal unsafe NxUserContactReport* UnmanagedPointer
		{
			get { return _report; }
		}

		public unsafe void Dispose()
		{
			if (_report != null)
			{
				NxUserContactReport* report = _report;
				_report = null;
				NativeMethods.delete(report);
			}
		}
	}

	/// <summary>
	/// Told by the scene, during the step, of shapes entering and leaving trigger shapes.
	/// </summary>
	public abstract class UserTriggerReport : IDisposable
	{
		private unsafe NxUserTriggerReport* _report;
		// Kept so that the callback the native report holds stays alive as long as this object.
		private readonly NxTriggerCallback _onTrigger;

		protected unsafe UserTriggerReport()
		{
			_onTrigger = (trigger, other, status) => OnTrigger(Shape.FromUnmanagedPointer(trigger), Shape.FromUnmanagedPointer(other), (TriggerFlag)status);
			_report = NativeMethods.NxUserTriggerReport_New(_onTrigger);
		}

		public abstract void OnTrigger(Shape triggerShape, Shape otherShape, TriggerFlag status);

		internal unsafe NxUserTriggerReport* UnmanagedPointer
		{
			get { return _report; }
		}

		public unsafe void Dispose()
		{
			if (_report != null)
			{
				NxUserTriggerReport* report = _report;
				_report = null;
				NativeMethods.delete(report);
			}
		}
	}
}
