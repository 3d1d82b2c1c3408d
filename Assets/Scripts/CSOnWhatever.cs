/// <summary>
/// Signature for a parameterless callback with no return value.
/// </summary>
public delegate void OnWhateverDelegate();
