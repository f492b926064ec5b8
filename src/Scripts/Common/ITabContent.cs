/*
 * Declares the callbacks that a tab's content gets when it is activated or disabled.
 */
namespace com.torvinex.pangolin
{
    public interface ITabContent
    {
        void TabContentActivated ();

        void TabContentDisabled ();
    }
}
