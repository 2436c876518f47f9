/*
 * Shows content by id, type and url, and hides it by id.
 */
namespace IScreen
{
	public interface IControl
	{
        void ShowContent(string id, string type, string url);
        void HideContent(string id);
	}
}
