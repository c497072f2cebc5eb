/// <summary>
/// ивент на таймлайне
/// </summary>
public delegate void TimeLineFuction(TimePoint timePoint);
