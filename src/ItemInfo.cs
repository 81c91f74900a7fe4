/// <summary>
/// What the player's ChangeWeapon receiver is sent: the weapon's index.
/// </summary>
public class ItemInfo
{
	public int itemIndex;
}

/// <summary>
/// The outcome of StoreItem.UpgradeItem.
/// </summary>
public enum UPGRADE_RETURN
{
	SUCCESS,
	FAILED_BY_RANDOM,
	FAILED_BY_CHARGE,
	UNAVAIABLE
}
