/// <summary>
/// Handler signature for highlighting changes, carrying a state flag and a z-write flag.
/// </summary>
public delegate void HighlightingEventHandler(bool state, bool zWrite);
