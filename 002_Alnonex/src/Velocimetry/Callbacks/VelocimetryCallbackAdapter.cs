using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Velocimetry.Callbacks
{
	/// <summary>
	/// Bridges the SDK's speed-test callbacks to handlers the program registers. Each callback
	/// returns its handler's result to the SDK, or 0 when no handler is set.
	/// </summary>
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
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler onVelocimetrySucceedEventHandler = succeedHandler;
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler onVelocimetrySucceedEventHandler2;
			do
			{
				onVelocimetrySucceedEventHandler2 = onVelocimetrySucceedEventHandler;
				// Combine builds a new delegate and leaves the old one unchanged, so a callback
				// already holding the earlier list is unaffected. Combining onto a null field
				// yields just value.
				Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler value2 = (Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler)Delegate.Combine(onVelocimetrySucceedEventHandler2, value);
				// CompareExchange stores the new list only if the field still holds the snapshot.
				// Otherwise it returns the newer value and the loop retries with it, so two
				// threads adding at once cannot lose either handler.
				onVelocimetrySucceedEventHandler = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler>(ref succeedHandler, value2, onVelocimetrySucceedEventHandler2);
			}
			while (onVelocimetrySucceedEventHandler != onVelocimetrySucceedEventHandler2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveSucceedHandler(Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler value)
		{
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler onVelocimetrySucceedEventHandler = succeedHandler;
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler onVelocimetrySucceedEventHandler2;
			do
			{
				onVelocimetrySucceedEventHandler2 = onVelocimetrySucceedEventHandler;
				// Remove drops the last occurrence of value. If value is not in the list, the list
				// comes back unchanged. Removing the only handler yields null, after which the
				// callback answers 0.
				Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler value2 = (Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler)Delegate.Remove(onVelocimetrySucceedEventHandler2, value);
				onVelocimetrySucceedEventHandler = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler>(ref succeedHandler, value2, onVelocimetrySucceedEventHandler2);
			}
			while (onVelocimetrySucceedEventHandler != onVelocimetrySucceedEventHandler2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddFailHandler(Alnonex.H5.SDK.OnVelocimetryFailEventHandler value)
		{
			Alnonex.H5.SDK.OnVelocimetryFailEventHandler onVelocimetryFailEventHandler = failHandler;
			Alnonex.H5.SDK.OnVelocimetryFailEventHandler onVelocimetryFailEventHandler2;
			do
			{
				onVelocimetryFailEventHandler2 = onVelocimetryFailEventHandler;
				Alnonex.H5.SDK.OnVelocimetryFailEventHandler value2 = (Alnonex.H5.SDK.OnVelocimetryFailEventHandler)Delegate.Combine(onVelocimetryFailEventHandler2, value);
				// Same retry-until-unchanged pattern as the success handlers.
				onVelocimetryFailEventHandler = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetryFailEventHandler>(ref failHandler, value2, onVelocimetryFailEventHandler2);
			}
			while (onVelocimetryFailEventHandler != onVelocimetryFailEventHandler2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveFailHandler(Alnonex.H5.SDK.OnVelocimetryFailEventHandler value)
		{
			Alnonex.H5.SDK.OnVelocimetryFailEventHandler onVelocimetryFailEventHandler = failHandler;
			Alnonex.H5.SDK.OnVelocimetryFailEventHandler onVelocimetryFailEventHandler2;
			do
			{
				onVelocimetryFailEventHandler2 = onVelocimetryFailEventHandler;
				Alnonex.H5.SDK.OnVelocimetryFailEventHandler value2 = (Alnonex.H5.SDK.OnVelocimetryFailEventHandler)Delegate.Remove(onVelocimetryFailEventHandler2, value);
				// Same retry pattern. Removing a handler that was never added changes nothing.
				onVelocimetryFailEventHandler = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetryFailEventHandler>(ref failHandler, value2, onVelocimetryFailEventHandler2);
			}
			while (onVelocimetryFailEventHandler != onVelocimetryFailEventHandler2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddCompleteHandler(Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler value)
		{
			Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler onVelocimetryCompleteEventHandler = completeHandler;
			Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler onVelocimetryCompleteEventHandler2;
			do
			{
				onVelocimetryCompleteEventHandler2 = onVelocimetryCompleteEventHandler;
				Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler value2 = (Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler)Delegate.Combine(onVelocimetryCompleteEventHandler2, value);
				// Same retry pattern as the other handler lists.
				onVelocimetryCompleteEventHandler = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler>(ref completeHandler, value2, onVelocimetryCompleteEventHandler2);
			}
			while (onVelocimetryCompleteEventHandler != onVelocimetryCompleteEventHandler2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveCompleteHandler(Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler value)
		{
			Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler onVelocimetryCompleteEventHandler = completeHandler;
			Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler onVelocimetryCompleteEventHandler2;
			do
			{
				onVelocimetryCompleteEventHandler2 = onVelocimetryCompleteEventHandler;
				Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler value2 = (Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler)Delegate.Remove(onVelocimetryCompleteEventHandler2, value);
				onVelocimetryCompleteEventHandler = Interlocked.CompareExchange<Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler>(ref completeHandler, value2, onVelocimetryCompleteEventHandler2);
			}
			while (onVelocimetryCompleteEventHandler != onVelocimetryCompleteEventHandler2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int OnVelocimetrySucceed(h5sdkCSharp.CH5Endpoint rawEndpoint, int firstMetric, int secondMetric)
		{
			Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler handler = succeedHandler;
			bool flag = handler != null;
			int result;
			if (flag)
			{
				// The wrapper is only built when a handler is there to receive it.
				Alnonex.H5.SDK.Endpoint endpoint = new Alnonex.H5.SDK.Endpoint(rawEndpoint);
				// With several handlers attached, each runs in order and only the last one's
				// return value goes back to the SDK. If one throws, those after it do not run.
				result = handler(endpoint, firstMetric, secondMetric);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int OnVelocimetryFail(h5sdkCSharp.CH5Endpoint rawEndpoint, h5sdkCSharp.CH5VelocimetryErrorNo errorNo)
		{
			bool flag = failHandler != null;
			int result;
			if (flag)
			{
				Alnonex.H5.SDK.Endpoint endpoint = new Alnonex.H5.SDK.Endpoint(rawEndpoint);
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
			bool flag = completeHandler != null;
			int result;
			if (flag)
			{
				// As with the other callbacks, only the last handler's result is returned.
				result = completeHandler();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		private Alnonex.H5.SDK.Velocimetry velocimetry;

		private Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler succeedHandler;

		private Alnonex.H5.SDK.OnVelocimetryFailEventHandler failHandler;

		private Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler completeHandler;
	}
}
