/// <summary>
/// The game's callback delegates. CallbackRetrun returns object, so callers cast the result.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(T _arg1);
public delegate void Callback<T, U>(T _arg1, U _arg2);

public delegate object CallbackRetrun();
public delegate object CallbackRetrun<T>(T _arg1);
public delegate object CallbackRetrun<T, U>(T _arg1, U _arg2);
