/*
 * Gateway status in ServerClientMessageHeader; the two mixed-case names are aliases of OK and
 * GATEWAY_MAINTENANCEMODE.
 */
namespace com.torvinex.network.proto
{
    public enum GatewayStatus
    {
        UNKNOWN = 0,
        OK = 1,
        GATEWAY_VERSION_TOO_OLD = 2,
        GATEWAY_MAINTENANCEMODE = 3,
        GATEWAY_SERVICE_FAILED = 4,

        Ok = OK,
        MaintenanceMode = GATEWAY_MAINTENANCEMODE
    }
}
