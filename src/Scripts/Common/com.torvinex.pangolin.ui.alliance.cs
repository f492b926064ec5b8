/*
 * Declares how a component is given an Alliance to set itself up.
 */
using com.torvinex.alliances;

namespace com.torvinex.pangolin.ui.alliance
{
    public interface IAllianceComponent
    {
        void SetupAlliance(Alliance alliance);
    }
}
