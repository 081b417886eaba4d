/*
 * A text-entry keyboard launches with start text and a length limit, then is polled and dismissed.
 */
namespace Platform
{
	public interface IPlatformVirtualKeyboard
	{
		bool Launch(string aStartTxt, int aMaxLen);
		void Dismiss();
		bool IsOpen { get; }
		string EnteredText { get; }
	}
}
