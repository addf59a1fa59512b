/*
 * Defines a private editor coroutine record: an enumerator, a predicate reporting completion, and
 * a follow-up action with a private setter.
 */
using UnityEngine;
using UnityEditor;
using System.Collections;
using System.Collections.Generic;

public static class GA_ContinuationManager
{
	private class EditorCoroutine
	{
		public EditorCoroutine(IEnumerator routine, System.Func<bool> done)
		{
			Routine = routine;
			Done = done;
		}
		
		public IEnumerator Routine { get; private set; }
		public System.Func<bool> Done { get; private set; }
		public System.Action ContinueWith { get; private set; }
	}
}
