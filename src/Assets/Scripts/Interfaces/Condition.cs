using System;


/// <summary>
/// Условие
/// </summary>
public delegate Boolean Condition();
