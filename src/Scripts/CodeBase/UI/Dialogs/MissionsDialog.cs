/*
 * A base dialog for missions that can be closed with the Escape key.
 */
namespace com.torvinex.pangolin.ui
{
	public class MissionsDialog : BaseDialog
	{
		protected override bool CanCloseFromEscKey
		{
			get { return true; }
		}
	}
}
