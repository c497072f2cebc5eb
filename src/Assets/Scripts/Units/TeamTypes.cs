using System;

/// <summary>
/// опеределяет цели для указателей
/// </summary>
[Flags]
public enum TeamTypes
{
    /// <summary>
    /// only camera
    /// </summary>
    CameraOnly = 0x0000,
    /// <summary>
    /// ничего не опеределяет
    /// </summary>
    None = 0x0001,
    /// <summary>
    /// игрок
    /// </summary>
    Player = 0x0002,
    /// <summary>
    /// Плохой команда из Ваал
    /// </summary>
    Enemy1 = 0x0004,
    /// <summary>
    /// Плохой команда из клана
    /// </summary>
    Enemy2 = 0x0008,
    /// <summary>
    /// Плохой босс
    /// </summary>
    Boss = 0x0010,
    /// <summary>
    /// Плохой команда из Другие
    /// </summary>
    Enemy3 = 0x0020,

    /// <summary>
    /// хороший герой
    /// </summary>
    Friend = 0x0040,

    /// <summary>
    /// 0x0090 is Boss (0x0010) plus bit 0x0080, which no other member names.
    /// </summary>
    BossHelper = 0x0090,

    /// <summary>
    /// 0x00FD is All (0x00FF) with only the Player bit 0x0002 cleared.
    /// </summary>
    AllEnemies = 0x00FD,

    /// <summary>
    /// все
    /// </summary>
    All = 0x000FF
}//enum end
