/// <summary>
/// действия юнитов
/// </summary>
public delegate void VoidFunction();

/// <summary>
/// АИ юнитов, качестсво выстрела например
/// </summary>
public delegate float ActionFunction();
