/// <summary>
/// The framework's callback: any number of loose arguments arrive as one object array, so a handler
/// is written as void X(params object[] param).
/// </summary>
public delegate void BELRENEXAction(params object[] param);
