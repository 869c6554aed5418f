/*
 * Bridges the base velocimetry callback class to three SDK delegate events: succeed, fail and
 * complete. Callers subscribe through the Add/Remove methods, which update each delegate field
 * with a lock-free compare-and-swap loop. The overridden On* callbacks invoke whatever delegate is
 * stored at that moment, wrapping the raw endpoint and error values in SDK types first. Each
 * callback returns the handler's int result, or 0 when nobody is subscribed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Velocimetry.Callbacks
{
	internal class VelocimetryCallbackAdapter : h5sdkCSharp.CH5VelocimetryCallbackInterface
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal VelocimetryCallbackAdapter(Alnonex.H5.SDK.Velocimetry velocimetry)
		{
			this.velocimetry = velocimetry;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddSucceedHandler(Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler value)
		{
			// Lock-free add: read the field, build a combined delegate from that snapshot, and
			// publish it only if the field still holds the snapshot. If another thread changed the
			// field in between, CompareExchange returns the newer value and the loop retries from
			// it. Combine on a null snapshot yields value itself, and adding the same handler
			// twice puts it in the list twice.
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler current = succeedHandler;
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler snapshot;
			do
			{
				snapshot = current;
				Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler updated = (Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler)Delegate.Combine(snapshot, value);
				current = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler>(ref succeedHandler, updated, snapshot);
			}
			while (current != snapshot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveSucceedHandler(Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler value)
		{
			// Same retry loop as AddSucceedHandler, so a remove racing with an add loses neither
			// change.
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler current = succeedHandler;
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler snapshot;
			do
			{
				snapshot = current;
				// Delegate.Remove takes out the last occurrence of value. If value is absent, the
				// delegate comes back unchanged. Removing the only handler yields null, which the
				// callbacks treat as no subscriber.
				Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler updated = (Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler)Delegate.Remove(snapshot, value);
				current = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler>(ref succeedHandler, updated, snapshot);
			}
			while (current != snapshot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddFailHandler(Alnonex.H5.SDK.OnVelocimetryFailEventHandler value)
		{
			// Same compare-and-swap pattern as AddSucceedHandler, applied to the fail delegate.
			Alnonex.H5.SDK.OnVelocimetryFailEventHandler current = failHandler;
			Alnonex.H5.SDK.OnVelocimetryFailEventHandler snapshot;
			do
			{
				snapshot = current;
				Alnonex.H5.SDK.OnVelocimetryFailEventHandler updated = (Alnonex.H5.SDK.OnVelocimetryFailEventHandler)Delegate.Combine(snapshot, value);
				current = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetryFailEventHandler>(ref failHandler, updated, snapshot);
			}
			while (current != snapshot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveFailHandler(Alnonex.H5.SDK.OnVelocimetryFailEventHandler value)
		{
			Alnonex.H5.SDK.OnVelocimetryFailEventHandler current = failHandler;
			Alnonex.H5.SDK.OnVelocimetryFailEventHandler snapshot;
			do
			{
				snapshot = current;
				Alnonex.H5.SDK.OnVelocimetryFailEventHandler updated = (Alnonex.H5.SDK.OnVelocimetryFailEventHandler)Delegate.Remove(snapshot, value);
				current = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetryFailEventHandler>(ref failHandler, updated, snapshot);
			}
			while (current != snapshot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddCompleteHandler(Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler value)
		{
			// Same compare-and-swap pattern, applied to the complete delegate.
			Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler current = completeHandler;
			Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler snapshot;
			do
			{
				snapshot = current;
				Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler updated = (Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler)Delegate.Combine(snapshot, value);
				current = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler>(ref completeHandler, updated, snapshot);
			}
			while (current != snapshot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveCompleteHandler(Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler value)
		{
			Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler current = completeHandler;
			Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler snapshot;
			do
			{
				snapshot = current;
				Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler updated = (Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler)Delegate.Remove(snapshot, value);
				current = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler>(ref completeHandler, updated, snapshot);
			}
			while (current != snapshot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int OnVelocimetrySucceed(h5sdkCSharp.CH5Endpoint rawEndpoint, int firstMetric, int secondMetric)
		{
			// Reads the field once into a local, so the null check and the call use the same
			// delegate even if a handler is removed on another thread.
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler handler = succeedHandler;
			int result;
			if (handler != null)
			{
				// The SDK Endpoint wrapper is built only when a handler exists. With several
				// handlers, the returned int is the last one's in the invocation list.
				Alnonex.H5.SDK.Endpoint endpoint = new Alnonex.H5.SDK.Endpoint(rawEndpoint);
				result = handler(endpoint, firstMetric, secondMetric);
			}
			else
			{
				// No subscriber, so 0 goes back to whoever raised the callback.
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int OnVelocimetryFail(h5sdkCSharp.CH5Endpoint rawEndpoint, h5sdkCSharp.CH5VelocimetryErrorNo errorNo)
		{
			int result;
			if (failHandler != null)
			{
				Alnonex.H5.SDK.Endpoint endpoint = new Alnonex.H5.SDK.Endpoint(rawEndpoint);
				// The error code is converted to the SDK enum by its numeric value, so both enums
				// need matching values for each error.
				result = failHandler(endpoint, (Alnonex.H5.SDK.VelocimetryErrorNo)errorNo);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int OnVelocimetryComplete()
		{
			int result;
			if (completeHandler != null)
			{
				// With several subscribed handlers, only the last one's return value is passed
				// back.
				result = completeHandler();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		private Alnonex.H5.SDK.Velocimetry velocimetry;

		/// <summary>
		/// Multicast delegate fields where null means no subscriber. They are replaced whole by the
		/// Add/Remove loops rather than modified in place.
		/// </summary>
		private Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler succeedHandler;

		private Alnonex.H5.SDK.OnVelocimetryFailEventHandler failHandler;

		private Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler completeHandler;
	}
}
