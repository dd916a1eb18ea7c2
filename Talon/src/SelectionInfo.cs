/*
 * Pairs a setting identifier with the id of its selected item.
 */
namespace Talon;

public class SelectionInfo
{
    public string SettingIdentifier   = null;
    public string SelectedItemId = null;
}
