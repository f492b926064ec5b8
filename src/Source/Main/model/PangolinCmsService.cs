/*
 * CMS service that writes a fixed client version string into the request header both before and
 * after each audited request is populated.
 */
using com.torvinex.cms;
using com.torvinex.rpc;

public class PangolinCmsService : CMSService
{
    public PangolinCmsService() : base()
    {
    }

    protected override void PopulatePreRequestHeader(RequestHeader header, IAuditCommand cmd)
    {
        header.clientVersion = "1.20.1.4082";
    }

    protected override void PopulatePostRequestHeader(RequestHeader header, IAuditCommand cmd)
    {
        header.clientVersion = "1.20.1.4082";
    }
}
