/// <summary>
/// Game kinds, grid tile kinds and directions; each SIZE counts the distinct values before it.
/// </summary>
public enum GameType
{ Verboten = 0, Categories, Dice, Dadgummit, None, Videophone, Sketch }

public enum GridTypes { Default, Plain = Default, Hole, Block, Ramp, RandomGeo, BlockDouble, SIZE }
public enum GridDirections { Up, Right, Down, Left, SIZE }
