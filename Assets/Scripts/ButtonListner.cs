/// <summary>
/// Signature for a callback that receives an integer id and returns nothing.
/// </summary>
public delegate void OnButtonDelegate(int id);
