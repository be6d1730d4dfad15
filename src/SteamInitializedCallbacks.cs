using UnityEngine;
#if !UNITY_IOS && !UNITY_ANDROID
using Steamworks;
#endif

public class SteamInitializedCallbacks : MonoBehaviour {
    #if !UNITY_IOS && !UNITY_ANDROID
	protected Callback<MicroTxnAuthorizationResponse_t> m_MicroTxnAuthorizationResponse;

    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;
    #endif
}
