namespace com.torvinex.rpc.userservice
{
    /// <summary>
    /// No member is 0, so default(LoginBy) matches no name; UNKNOWN is 1.
    /// </summary>
    public enum LoginBy
    {
        UNKNOWN = 1,
        CINTA = 2,
        GAME_CENTER = 3,
        GOOGLE_PLAY = 4,
        USERNAME = 5,
        FACEBOOK = 6
    }

    /// <summary> MAKE SURE TO UPDATE TorviNex.Common com.torvinex.userservice.enums.ts RELATED ENUMS</summary>
    public enum LookupKeyType
    {
        /// <summary>
        /// Zero is UnknownLookupKey, so an unset key type never equals a real provider.
        /// </summary>
        UnknownLookupKey = 0,
        Facebook = 1,
        GameCenter = 2,
        Username = 3,
        DeviceToken = 4,			// non-cinta device token
        DeviceCintaToken = 5,
        GooglePlay = 6
    }

    /// <summary> MAKE SURE TO UPDATE TorviNex.Common com.torvinex.userservice.enums.ts RELATED ENUMS</summary>
    public enum ReqRepStatus
    {
        UnknownReqRepStatus = 0,
        OK = 200,
        FORBIDDEN = 403,
        NOT_FOUND = 404,
        TIMEOUT = 405,
        WRONG_LOGIN_VERSION = 406,
        RELOAD = 409,
        ERROR = 500,
        OUT_OF_SYNC = 501
    }

    /// <summary> MAKE SURE TO UPDATE TorviNex.Common com.torvinex.userservice.enums.ts RELATED ENUMS</summary>
    public enum ReqRepType
    {
        /// <summary>
        /// Numbers are sparse and fixed; a new request type needs an unused value.
        /// </summary>
        UnknownReqRepType = 0,
        Login = 2,
        AllInOneLogin = 7,
        GetClidesByFacebook = 36,
        AttachFacebook = 200,
        AttachGameCenter = 201,
        AttachDeviceCintaToken = 204,
        AttachGooglePlay = 205,
        GetIdentity = 210,
        AddTempLoginCode =  211,
        RecoverLogin = 212,
        ValidateAuthToken = 213
    }
}
