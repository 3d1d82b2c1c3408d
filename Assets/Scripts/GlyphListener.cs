/// <summary>
/// Signature for a callback handed the Unity object that raised the selection.
/// </summary>
public delegate void OnSelectedDelegate(UnityEngine.Object sender);
