/// <summary>
/// Parameterless void delegate type, so handlers receive no size data.
/// </summary>
public delegate void OnWindowResize();
