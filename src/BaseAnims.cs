// Names of the base clips that every skin's Animation holds.
public class BaseAnims
{
	public const string wait = "wait";
	public const string run = "run";
	public const string hit = "hit";
	public const string hit_back = "hit_back";
	public const string death = "death";
}
