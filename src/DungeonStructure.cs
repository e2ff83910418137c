/// <summary>
/// Plain class holding three public integer fields, floor1 through floor3.
/// </summary>
public class DungeonStructure{
	public int floor1, floor2, floor3;
}
