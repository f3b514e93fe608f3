/*
 * Lets a holder refresh a detail control's text for the current language.
 */
namespace GUI.UserControls
{
	public interface IDetailControl
	{
		void UpdateLanguage();
	}
}
