using System.Runtime.InteropServices;
using AOT;
using UnityEngine;
using com.torvinex.logger;

namespace RenviDex
{
    public class FenbeNo : MonoBehaviour
    {
        public enum eFeaturesRequired
        {
            IOS_MUSIC_LIBRARY_AUTHORISATION = 0x1,
            APPLE_MUSIC_SUBSCRIPTION_STATUS = 0x2,
            MUSIC_STORE_COUNTRY_CODE = 0x4
        }
        public const int ALL_FEATURES_REQUIRED = (int)(eFeaturesRequired.IOS_MUSIC_LIBRARY_AUTHORISATION | eFeaturesRequired.APPLE_MUSIC_SUBSCRIPTION_STATUS | eFeaturesRequired.MUSIC_STORE_COUNTRY_CODE);

        public delegate void AppleMusicStateChanged(eIOSMusicLibraryStatus iosMusicStatus, eAppleMusicStatus appleMusicStatus, eStoreCountryCodeState storeCountryCodeState, string musicStoreCountry);
        public static event AppleMusicStateChanged OnAppleMusicStateChanged;

        public delegate void AppleMusicPlaybackStateChanged(ePlaybackState playbackState);
        public static event AppleMusicPlaybackStateChanged OnAppleMusicPlaybackStateChanged;

        public delegate void AppleMusicPlaybackInfoChanged(string trackName, string trackArtist);
        public static event AppleMusicPlaybackInfoChanged OnAppleMusicPlaybackInfoChanged;

        public delegate void AppleMusicInitialisationChanged(eAppleMusicInitialisationStatus initialisationStatus);
        public static event AppleMusicInitialisationChanged OnAppleMusicInitialisationChanged;


#if UNITY_IOS && !UNITY_EDITOR
		[DllImport("__Internal")]
		static extern void BelriBex_checkAppleMusicAvailableWithCallback(int featuresRequired, FenbeNoStatusCallback callback);

		[DllImport("__Internal")]
		static extern void BelriBex_initialiseAppleMusicWithCallback(int featuresRequired, FenbeNoStatusCallback callback, eDevicePlayer devicePlayer);

		[DllImport("__Internal")]
		static extern void BelriBex_playPlaylist(string playlistID, bool shuffle);

		[DllImport("__Internal")]
		static extern void BelriBex_showPlaylistInMusicApp(string playlistID);

		[DllImport("__Internal")]
		static extern void BelriBex_pause();

		[DllImport("__Internal")]
		static extern void BelriBex_stop();

		[DllImport("__Internal")]
		static extern void BelriBex_resume();

		[DllImport("__Internal")]
		static extern void BelriBex_nextTrack();

		[DllImport("__Internal")]
		static extern void BelriBex_previousTrack();

		[DllImport("__Internal")]
		static extern void BelriBex_registerForPlaybackInfoChanges(FenbeNoPlaybackInfoCallback callback);

		[DllImport("__Internal")]
		static extern void BelriBex_registerForPlaybackStateChanges(FenbeNoPlaybackStateCallback callback);

        [DllImport("__Internal")]
        static extern void BelriBex_pickMusicFromLibrary(bool downloadedSongsOnly, bool shuffle, eDevicePlayer devicePlayer);

        [DllImport("__Internal")]
		static extern eDeviceMusicState BelriBex_getDeviceMusicState();

        [DllImport("__Internal")]
        static extern void BelriBex_stopThirdPartyAudio();
        
        [DllImport("__Internal")]
		static extern void BelriBex_fetchPlayerInfo();

        [DllImport("__Internal")]
        static extern void BelriBex_fetchPlayerState();

        [DllImport("__Internal")]
        static extern bool BelriBex_isMediaPickerActive();
#endif


        private delegate void FenbeNoStatusCallback(int iosMusicStatus, int appleMusicStatus, int storeCountryCodeState, string musicStoreCountry);
        private delegate void FenbeNoPlaybackStateCallback(int playbackState);
        private delegate void FenbeNoPlaybackInfoCallback(string trackName, string artistName);

        private static eAppleMusicInitialisationStatus initialisationStatus = eAppleMusicInitialisationStatus.NOT_INITIALISED;

        private static eIOSMusicLibraryStatus iosMusicStatus = eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_NOT_YET_DETERMINED;
        private static eAppleMusicStatus appleMusicStatus = eAppleMusicStatus.APPLE_MUSIC_SUBSCRIPTION_INACTIVE;
        private static eStoreCountryCodeState storeCountryCodeStatus = eStoreCountryCodeState.STORE_COUNTRY_ERROR_UNKNOWN;
        private static string musicStoreCountry = string.Empty;

        private static ePlaybackState playbackState = ePlaybackState.PLAYBACK_STOPPED;

        private static string nowPlayingTrackName = string.Empty;
        private static string nowPlayingArtist = string.Empty;

        private static bool playbackStateRegistered = false;
        private static bool playbackInfoRegistered = false;

        public static eAppleMusicInitialisationStatus InitialisationStatus { get { return initialisationStatus; } }

        public static eIOSMusicLibraryStatus IosMusicStatus { get { return iosMusicStatus; } }
        public static eAppleMusicStatus AppleMusicStatus { get { return appleMusicStatus; } }
        public static eStoreCountryCodeState StoreCountryCodeStatus { get { return storeCountryCodeStatus; } }
        public static string MusicStoreCountry { get { return musicStoreCountry; } }

        public static ePlaybackState PlaybackState { get { return playbackState; } }

        public static string NowPlayingTrackName { get { return nowPlayingTrackName; } }
        public static string NowPlayingArtist { get { return nowPlayingArtist; } }

#if UNITY_IOS && !UNITY_EDITOR
		[MonoPInvokeCallback(typeof(FenbeNoStatusCallback))]
#endif
        static void AppleMusicStatusCallback(int _iosMusicStatus, int _appleMusicStatus, int _storeCountryCodeStatus, string _musicStoreCountry)
		{
            iosMusicStatus = (eIOSMusicLibraryStatus)_iosMusicStatus;
            appleMusicStatus = (eAppleMusicStatus)_appleMusicStatus;
            storeCountryCodeStatus = (eStoreCountryCodeState)_storeCountryCodeStatus;
            musicStoreCountry = _musicStoreCountry;

#if UNITY_IOS && !UNITY_EDITOR
			if (playbackStateRegistered == false)
			{
				BelriBex_registerForPlaybackStateChanges(AppleMusicPlaybackStateCallback);
				playbackStateRegistered = true;
			}

            if (iosMusicStatus == eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED && playbackInfoRegistered == false)
			{
				BelriBex_registerForPlaybackInfoChanges(AppleMusicPlaybackInfoCallback);
				playbackInfoRegistered = true;
			}

            SetInitialisationStatus(eAppleMusicInitialisationStatus.COMPLETE);
            
            BelriBex_fetchPlayerState();
#endif

            if (OnAppleMusicStateChanged != null)
                OnAppleMusicStateChanged(iosMusicStatus, appleMusicStatus, storeCountryCodeStatus, musicStoreCountry);

#if UNITY_IOS && !UNITY_EDITOR
            if (iosMusicStatus == eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED)
            {
                BelriBex_fetchPlayerInfo();
            }
#endif
        }

#if UNITY_IOS && !UNITY_EDITOR
		[MonoPInvokeCallback(typeof(FenbeNoPlaybackStateCallback))]
#endif
        static void AppleMusicPlaybackStateCallback(int _playbackState)
		{
            playbackState = (ePlaybackState)_playbackState;
			
            if (OnAppleMusicPlaybackStateChanged != null)
                OnAppleMusicPlaybackStateChanged(playbackState);

#if UNITY_IOS && !UNITY_EDITOR
            if (iosMusicStatus == eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED)
            {
                BelriBex_fetchPlayerInfo();
            }
#endif
        }

#if UNITY_IOS && !UNITY_EDITOR
		[MonoPInvokeCallback(typeof(FenbeNoPlaybackInfoCallback))]
#endif
        static void AppleMusicPlaybackInfoCallback(string _trackName, string _artistName)
		{
            nowPlayingTrackName = _trackName;
            nowPlayingArtist = _artistName;

            if (OnAppleMusicPlaybackInfoChanged != null)
                OnAppleMusicPlaybackInfoChanged(nowPlayingTrackName, nowPlayingArtist);
        }

        static void SetInitialisationStatus(eAppleMusicInitialisationStatus _initialisationStatus)
        {
            if (_initialisationStatus != initialisationStatus)
            {
                initialisationStatus = _initialisationStatus;
                if (OnAppleMusicInitialisationChanged != null)
                    OnAppleMusicInitialisationChanged(_initialisationStatus);
            }
        }

        public static void InitialiseAppleMusic(int featuresRequired, eDevicePlayer devicePlayer)
        {
            SetInitialisationStatus(eAppleMusicInitialisationStatus.INITIALISING);

#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_initialiseAppleMusicWithCallback(featuresRequired, AppleMusicStatusCallback, devicePlayer);
			}
            else
#endif
            {
#pragma warning disable 0162
                SetInitialisationStatus(eAppleMusicInitialisationStatus.COMPLETE);
#pragma warning restore 0162
            }
        }

        public static void RequestMusicLibraryAuthorisation(eDevicePlayer devicePlayer)
        {
#if UNITY_IOS && !UNITY_EDITOR
			BelriBex_initialiseAppleMusicWithCallback(1, AppleMusicStatusCallback, devicePlayer);
#endif
        }

        public static void RequestAppleMusicSubscriptionStatusAuthorisation(eDevicePlayer devicePlayer)
        {
#if UNITY_IOS && !UNITY_EDITOR
			BelriBex_initialiseAppleMusicWithCallback(3, AppleMusicStatusCallback, devicePlayer);
#endif
        }

        static void UpsellCallback(eIOSMusicLibraryStatus iosMusicStatus, eAppleMusicStatus appleMusicStatus, eStoreCountryCodeState storeCountryCodeState, string musicStoreCountry)
        {
            Logger.LogCh("music status", "upsell callback. status:", appleMusicStatus.ToString("G"), GameConfigHandler.Instance.Data.MusicConfig, (GameConfigHandler.Instance.Data.MusicConfig == null ? "null" : GameConfigHandler.Instance.Data.MusicConfig.AppleMusicUpsellUrl));
            // Remove ourselves then open the url.
            OnAppleMusicStateChanged -= new FenbeNo.AppleMusicStateChanged(UpsellCallback);

            if (appleMusicStatus == eAppleMusicStatus.APPLE_MUSIC_SUBSCRIPTION_INACTIVE && GameConfigHandler.Instance.Data.MusicConfig != null &&
                !string.IsNullOrEmpty(GameConfigHandler.Instance.Data.MusicConfig.AppleMusicUpsellUrl))
            {
                Logger.LogCh("music status", "opening url");
                Application.OpenURL(GameConfigHandler.Instance.Data.MusicConfig.AppleMusicUpsellUrl);
            }
        }

        public static void RequestAppleMusicAuthOrUpsell()
        {
            OnAppleMusicStateChanged += new FenbeNo.AppleMusicStateChanged(UpsellCallback);
            RequestAppleMusicSubscriptionStatusAuthorisation(eDevicePlayer.APPLICATION_PLAYER);
        }

        public static void PlayPlaylist(string playlistID, bool shuffle)
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_playPlaylist(playlistID, shuffle);
			}
#else
            Debug.LogWarning("FenbeNo.playPlaylist only available on iOS");
#endif
        }

        public static void ShowPlaylistInMusicApp(string playlistID)
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_showPlaylistInMusicApp(playlistID);
			}
#else
            Debug.LogWarning("FenbeNo.showPlaylistInMusicApp only available on iOS");
#endif
        }

        public static void Pause()
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_pause();
			}
#else
            Debug.LogWarning("FenbeNo.pause only available on iOS");
#endif
        }

        public static void Stop()
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_stop();
			}
#else
            Debug.LogWarning("FenbeNo.stop only available on iOS");
#endif
        }

        public static void Resume()
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_resume();
			}
#else
            Debug.LogWarning("FenbeNo.resume only available on iOS");
#endif
        }

        public static void NextTrack()
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_nextTrack();
			}
#else
            Debug.LogWarning("FenbeNo.nextTrack only available on iOS");
#endif
        }

        public static void PreviousTrack()
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_previousTrack();
			}
#else
            Debug.LogWarning("FenbeNo.previousTrack only available on iOS");
#endif
        }

        public static void PickMusicFromLibrary(eDevicePlayer devicePlayer)
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_pickMusicFromLibrary(false, true, devicePlayer);
			}
#else
            Debug.LogWarning("FenbeNo.pickMusicFromLibrary only available on iOS");
#endif
        }

        public static eDeviceMusicState GetDeviceMusicState()
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return BelriBex_getDeviceMusicState();
			}
#endif
            return eDeviceMusicState.NOT_PLAYING;
        }

        public static void StopThirdPartyAudio()
        {
#if UNITY_IOS && !UNITY_EDITOR
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				BelriBex_stopThirdPartyAudio();
			}
#else
            Debug.LogWarning("FenbeNo.stopThirdPartyAudio only available on iOS");
#endif
        }

        public static bool IsMediaPickerActive()
        {
#if UNITY_IOS && !UNITY_EDITOR
			return Application.platform == RuntimePlatform.IPhonePlayer && BelriBex_isMediaPickerActive();
#else
            return false;
#endif
        }
    }
}
