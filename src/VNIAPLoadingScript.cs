/*
 * Submits the player's stored, unprocessed purchase receipts to the server one at a time, opening
 * a session first if none is held. Init checks connectivity, then either requests a session
 * (answered in ConnectCompleted) or goes straight to handleIAPProcesses. Each successful receipt
 * response re-enters handleIAPProcesses until no receipt remains, and only then is a closing popup
 * shown. hasError records a rejected receipt and decides whether that closing step offers
 * downloads or simply finishes. Error popups restart the whole flow from Init.
 */
using UnityEngine;

public class VNIAPLoadingScript : MonoBehaviour
{
	public static BELRENEXAction OnPurchaseEnd;

	private bool hasError;

	public void Init()
	{
		// With no network a popup is shown whose Retry button calls Init again, so the check
		// repeats until the device is reachable.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
		    ObriTro.Service.Get<PopupService>().ShowNotificationCanvas("Please connect to internet before proceeding.", "Retry", (param) =>
			{
				Init();
			});
		    return;
		}

		// An empty session token means no session yet, so one is requested with the stored refresh
		// token; player_key is set before the request is sent.
		if (string.IsNullOrEmpty(GameUtility.GetGameStateManager().m_GB_DEFAULT.session_token))
		{
		    ObriTro.Service.Get<ObriTro.GameStateManager>().m_GB_DEFAULT.player_key = GameUtility.GetGameData().playerKey;
			ObriTro.Service.Get<ObriTro.ServerService>().Session(1, GameUtility.GetGameData().refresh_token, ConnectCompleted);
		}
		else
		{
			handleIAPProcesses();
		}
	}

	private void ConnectCompleted(params object[] param)
	{
		// The callback expects the HttpResponse as its first argument.
		ObriTro.HttpResponse res = param[0] as ObriTro.HttpResponse;

		if (res.IsSuccess())
		{
			SessionResponse response = JsonFx.Json.JsonReader.Deserialize<SessionResponse>(res.GetDecodedResponse(false));
			GameUtility.GetGameStateManager().m_GB_DEFAULT.session_token = response.session_token;
			GameUtility.GetGameData().ProcessSessionResponse(response);
			handleIAPProcesses();
		}
		else
		{
			HandleRetry();
		}
	}

    private void handleIAPProcesses()
	{
		// Each call handles at most one receipt; the loop continues through IapProcessCompleted
		// calling back here after a successful response.
		IAPReceiptData temp = GameUtility.GetGameData().GetUnprocessedReceipt();
		if (temp != null)
		{
			ObriTro.Service.Get<ObriTro.ServerService>().BuyInAppPurchase(0, temp.productid, temp.receiptdata, temp.signature, IapProcessCompleted);
		}
		else
		{
			ObriTro.Service.Get<PopupService>().IAPLoadingCanvasEnd();
			// After a rejected receipt, the success and download prompts are skipped and the flow
			// just finishes.
			if (!hasError)
			{
				if (Application.loadedLevelName == "MobileStartScene")
				{
					ObriTro.Service.Get<PopupService>().ShowConfirmationCanvas("Some additional data may be downloaded to ensure uninterupted gameplay later, would you like to do it now?", delegate (object[] param) {
					    OnFinished(null);
					    ObriTro.Service.Get<PopupService>().ShowDLCDownloadCanvas().Init(GameUtility.GetGameData().GetHighestUnlockedChapter(), false);
					}, delegate (object[] param) {
					    OnFinished(null);
					});
				}
				else
				{
					ObriTro.Service.Get<PopupService>().ShowNotificationCanvas("Purchase Successful! Thank you very much for supporting us!", "Ok", OnSuccessOK);
				}
			}
			else
			{
				OnFinished(null);
			}
		}
	}

    private void OnSuccessOK(object[] param2)
    {
        ObriTro.Service.Get<PopupService>().ShowConfirmationCanvas("You have unlocked some additional content, Would you like to download it now? (It will download on demand if you selected \"No\")", delegate (object[] param) {
				    ObriTro.Service.Get<PopupService>().ShowDLCDownloadCanvas().Init(GameUtility.GetGameData().GetHighestUnlockedChapter(), false);
		            OnFinished(null);
		}, delegate (object[] param) {
		    OnFinished(null);
		});
    }


	private void OnFinished(object[] param)
	{
		// The static OnPurchaseEnd event is raised only when something is subscribed, then the
		// topmost popup is closed.
		if (OnPurchaseEnd != null)
		{
			OnPurchaseEnd();
		}

        ObriTro.Service.Get<PopupService>().CloseTopestPopup();
	}

	private void IapProcessCompleted(params object[] param)
	{
		ObriTro.HttpResponse res = param[0] as ObriTro.HttpResponse;

		if (res.IsSuccess())
		{
			IAPResponse response = JsonFx.Json.JsonReader.Deserialize<IAPResponse>(res.GetDecodedResponse(false));
			GameUtility.GetGameData().ProcessIAPResponse(response);
			handleIAPProcesses();
		}
		else if (res.status_data.status_no == ObriTro.StatusCode.INVALID_RECEIPT)
		{
			// A rejected receipt is cleared and hasError is set; OK calls Init again, which sends
			// any next receipt or reaches the finish path.
			GameUtility.GetGameData().ClearUnprocessedReceipt();
			hasError = true;
			ObriTro.Service.Get<PopupService>().ShowNotificationCanvas("Purchase Failed! There are some issues with your purchase, please make sure that your purchase is valid.", "Ok", (param2) => {
				Init();
			});
		}
		else
		{
			HandleRetry();
		}
	}

	private void HandleRetry()
	{
		ObriTro.Service.Get<PopupService>().ShowNotificationCanvas("Unknown error occured please try again.", "Retry", (param2) => {
				Init();
			});
	}
}
