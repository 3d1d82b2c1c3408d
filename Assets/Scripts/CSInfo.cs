/*
 * Base cutscene step: Load reads nothing, OnStart marks the step done only when it is skipped, and
 * OnUpdate completes it on the first call; subclasses override these and call back into the base.
 */
using UnityEngine;
using System.IO;

public class CSInfo {
	protected bool _bCompleted;
	protected bool _bAwaiter;

	public bool IsCompleted { get { return _bCompleted; } }
	public bool IsAwaiter { get { return _bAwaiter; } }

	public virtual bool Load(StringReader reader) {
		return true;
	}

	public virtual bool OnStart(bool bSkip) {
		_bCompleted = bSkip;
		return true;
	}

	public virtual bool OnUpdate() {
		return _bCompleted = true;
	}

	public virtual void OnDestroy() {
	}
}
