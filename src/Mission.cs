/// <summary>
/// Pairs a mission type with an amount, used as target or progress.
/// </summary>
public class Mission
{
	public MissionType type;

	public int          amount;

	public Mission(int pAmount, MissionType missionType)
	{
		this.amount = pAmount;
		this.type = missionType;
	}
}
