// The namespace that Settings, SettingsDlg and SimpleTimeControl import; none of its types is used by this part.
namespace Model
{
}
