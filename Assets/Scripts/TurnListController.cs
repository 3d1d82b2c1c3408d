/*
 * Keeps the turn-order strip in step with a sequence of units, showing at most the first seven.
 * Elements found among the children start in a disabled pool. SyncWithSequence moves shown
 * elements to their new slots, sends away those no longer shown, and fills free slots from the
 * pool. A sent-away element returns to the pool only when its OnDisappeared callback fires, so it
 * cannot be reused in the same call.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurnListController : MonoBehaviour
{
	private static TurnListController _instance;
	
	private List<TurnListElementController> _enabled;
	private List<TurnListElementController> _disabled;

	public static TurnListController Instance
	{
		get { return _instance; }
	}
	
	void Awake()
	{	
		TurnListElementController[] elements =
					GetComponentsInChildren<TurnListElementController>();

		if (elements == null)
		{
			AppHelper.Quit("Failed: elements = GetComponentsInChildren" +
					"<TurnListElementController>()");
			return;
		}
		
		_enabled = new List<TurnListElementController>(elements.Length);

		if (_enabled == null)
		{
			AppHelper.Quit("Failed: _enabled = new List<TurnListElementController>(" +
					elements.Length + ")");
			return;
		}

		_disabled = new List<TurnListElementController>(elements.Length);

		if (_disabled == null)
		{
			AppHelper.Quit("Failed: _disabled = new List<TurnListElementController>(" +
					elements.Length + ")");
			return;
		}

		foreach (TurnListElementController element in elements)
		{
			element.Initialize();
			element.OnDisappearedCallback = OnDisappeared;
			_disabled.Add(element);
		}
		
		_instance = this;
	}

	void OnDisappeared(object sender)
	{
		TurnListElementController element = sender as TurnListElementController;

		if (element != null)
		{
			_disabled.Add(element);
		}
	}
	
	public void SyncWithSequence(List<UnitInfo> sequence)
	{
		int existingIndices = 0;
		// Bit j of existingIndices marks slot j as already held by a shown element.
		int max = sequence.Count >= 7 ? 7 : sequence.Count;

		// Walks backwards so RemoveAt does not skip an element. E.g. shown A, B with sequence B,
		// C, A moves B to slot 0 and A to slot 2, giving mask 101 in binary; C then takes slot 1
		// from the pool.
		for (int i = _enabled.Count - 1; i >= 0; i--)
		{
			int j;
			
			for (j = 0; j < max; j++)
			{
				// The inner loop stops at the first matching slot, so if a unit appears twice, the
				// later slot gets a fresh element.
				if (_enabled[i].Identifier == sequence[j])
				{
					_enabled[i].Move(j, max);
					existingIndices |= (1 << j);
					break;
				}
			}
			
			if (j == max)
			{
				_enabled[i].Move(-1, max);
				_enabled.RemoveAt(i);
			}
		}

		for (int i = 0; i < max; i++)
		{
			// A free slot stays empty when the pool has run out.
			if ((existingIndices & (1 << i)) == 0 && _disabled.Count > 0)
			{
				TurnListElementController element = _disabled[0];
				_disabled.RemoveAt(0);
				element.Identifier = sequence[i];
				element.Move(i, max);
				_enabled.Add(element);
			}
		}
	}

	public void DisappearAll()
	{
		foreach (TurnListElementController element in _enabled)
		{
			// Index -1 sends the element away; the elements return to the pool through
			// OnDisappeared.
			element.Move(-1, 0);
		}

		_enabled.Clear();
	}
}
