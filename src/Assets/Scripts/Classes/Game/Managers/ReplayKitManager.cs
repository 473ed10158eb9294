/*
 * Controls gameplay video recording on two platforms. On iOS it receives ISN_ReplayKit start,
 * stop, share and interrupt events, and on Android it checks Google Play Games video capture and
 * opens its capture overlay. Both paths toggle the pause menu's record button, and when recording
 * cannot start they show an unavailable menu that its out tween hides again. StopRecording freezes
 * Time.timeScale before asking ISN_ReplayKit to stop; the value saved there is restored when the
 * stop fails or the share dialog closes. Localized texts come from the DialogContainer and reload
 * on language change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GooglePlayGames;
using SA.Common.Pattern;
using GooglePlayGames.BasicApi.Video;
using GooglePlayGames.BasicApi;

public class ReplayKitManager : MonoBehaviour, CaptureOverlayStateListener {

      public bool microphoneEnabled = true;
      /// <summary>
      /// Static, so other code can read whether an ISN_ReplayKit recording is running; the start
      /// and stop result handlers set it and HandlegameReset reads it.
      /// </summary>
      static public bool replayRecording;

      /// <summary>
      /// Time scale saved by StopRecording; it is restored in HandleActionRecordStoped on failure
      /// and in HandleActionShareDialogFinished.
      /// </summary>
      float origTimeScale;

      public dfSprite unavailableMenu;
	public dfButton recordBtnPauseMenu;
	public dfButton pauseBtnPauseMenu;
	public dfButton exitBtn;
	public dfTweenFloat replayOut;
	public dfLabel recordingUnavailLabel;


	string iosVersionIssue;
	string recordingUnavailStr;

      /// <summary>
      /// Strips the "iPhone OS " prefix and parses only the first character that remains, so
      /// "iPhone OS 8.4" gives 8. When that character is not a digit, TryParse writes 0 over the
      /// -1.
      /// </summary>
      public float iOSVersion {
            get {
                  float version = -1f;
                  string verStr = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
                  float.TryParse(verStr.Substring(0,1), out version);
                  
                  return version;
            }
      }

      bool googleVideoEnabled = false;

	Dictionary<int, string> textStrings;
	string retrievedText;

      /// <summary>
      /// Reads keys 4000 and 4150; a missing key leaves the field null.
      /// </summary>
      void GetStrings() {
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

		textStrings.TryGetValue(4000, out retrievedText);
		recordingUnavailStr = retrievedText;
		textStrings.TryGetValue(4150, out retrievedText);
		iosVersionIssue = retrievedText;
      }

	/// <summary>
	/// Sets the starting layout: unavailable menu hidden, record button shown, pause button hidden.
	/// </summary>
	void Start () {
		GetStrings();
		recordingUnavailLabel.Text = recordingUnavailStr;
		unavailableMenu.IsInteractive = false;
		unavailableMenu.IsVisible = false;
		pauseBtnPauseMenu.IsVisible = false;
		pauseBtnPauseMenu.IsInteractive = true;
		recordBtnPauseMenu.IsVisible = true;
		recordBtnPauseMenu.IsInteractive = true;
	}

      /// <summary>
      /// Registers this object for Play Games overlay state changes and asks for the current
      /// capture state. The record button is hidden while a capture is running or when the player
      /// is not signed in, and shown otherwise. A failed state request only logs and leaves the
      /// button as it was.
      /// </summary>
      public void GooglePlayVideoEnable() {
            if(Social.localUser.authenticated) {
                  PlayGamesPlatform.Instance.Video.RegisterCaptureOverlayStateChangedListener(this);


                  PlayGamesPlatform.Instance.Video.GetCaptureState((status, state) =>
                  {
                        //see whether the request was successful
                       bool success = CommonTypesUtil.StatusIsSuccess(status);
                        if (success)
                        {
                              //if we are capturing, we’ll show what we are capturing and in what quality
                              if (state.IsCapturing)
                              {
                                    Debug.Log("Currently capturing to " + state.CaptureMode.ToString() + " in " +
                                    state.QualityLevel.ToString());
                                    recordBtnPauseMenu.Opacity = 0;
                                    recordBtnPauseMenu.IsInteractive = false;
                              }
                              else
                              {
                                    //this means that we aren’t capturing
                                    Debug.Log("Not currently capturing.");
                                    recordBtnPauseMenu.Opacity = 1;
                                    recordBtnPauseMenu.IsInteractive = true;
                              }
                        }
                        else
                        {
                        //request was not successful
                        Debug.Log("Error: " + status.ToString());
                        }
                  });
            }
            else {
                  recordBtnPauseMenu.Opacity = 0;
                  recordBtnPauseMenu.IsInteractive = false;       
            }
      }

      void OnEnable() {
            ISN_ReplayKit.ActionRecordStarted += HandleActionRecordStarted;
            ISN_ReplayKit.ActionRecordStoped += HandleActionRecordStoped;
            ISN_ReplayKit.ActionShareDialogFinished += HandleActionShareDialogFinished;
            ISN_ReplayKit.ActionRecordInterrupted += HandleActionRecordInterrupted;
            GameEvents.gameReset += HandlegameReset;
		GameEvents.changedLanguage += GetStrings;
      }

      /// <summary>
      /// Play Games calls this after GooglePlayVideoEnable registers it. Dismissed and Stopped
      /// bring the record button back, Shown and Started hide it, and other states leave it
      /// unchanged.
      /// </summary>
      public void OnCaptureOverlayStateChanged(VideoCaptureOverlayState overlayState)
      {
            DLog.Log("Overlay State is now " + overlayState.ToString());
            if(overlayState == VideoCaptureOverlayState.Dismissed || overlayState == VideoCaptureOverlayState.Stopped) {
                  recordBtnPauseMenu.Opacity = 1;
                  recordBtnPauseMenu.IsInteractive = true;
            }
            if(overlayState == VideoCaptureOverlayState.Shown || overlayState == VideoCaptureOverlayState.Started) {
                  recordBtnPauseMenu.Opacity = 0;
                  recordBtnPauseMenu.IsInteractive = false;
            }
      }

      /// <summary>
      /// Handler for GameEvents.gameReset. It stops a running ISN_ReplayKit recording, which
      /// freezes time until the stop fails or the share dialog closes, then restores the starting
      /// button layout.
      /// </summary>
      void HandlegameReset() {
          if(replayRecording)  {
               StopRecording();
          } 
			pauseBtnPauseMenu.IsVisible = false;
			pauseBtnPauseMenu.IsInteractive = true;
			recordBtnPauseMenu.IsVisible = true;
			recordBtnPauseMenu.IsInteractive = true;
      }

      void OnDisable() {
            ISN_ReplayKit.ActionRecordStarted -= HandleActionRecordStarted;
            ISN_ReplayKit.ActionRecordStoped -= HandleActionRecordStoped;
            ISN_ReplayKit.ActionShareDialogFinished -= HandleActionShareDialogFinished;
            ISN_ReplayKit.ActionRecordInterrupted -= HandleActionRecordInterrupted;
            GameEvents.gameReset -= HandlegameReset;
		GameEvents.changedLanguage -= GetStrings;

		PlayGamesPlatform.Instance.Video.UnregisterCaptureOverlayStateChangedListener();
      }

      /// <summary>
      /// On success, records that a recording is running and swaps the record button for the pause
      /// button; on failure it only logs.
      /// </summary>
      void HandleActionRecordStarted (SA.Common.Models.Result res) {
            if(res.IsSucceeded) {
				DLog.Log ("Record was sucssesfully started");
                  replayRecording = true;

                  recordBtnPauseMenu.IsVisible = false;
                  recordBtnPauseMenu.IsInteractive = false;
                  pauseBtnPauseMenu.IsVisible = true;
                  pauseBtnPauseMenu.IsInteractive = true;

			}
			else {
				DLog.Log ("Record start failed: " + res.Error.Code + " : " + res.Error.Message);
			}
      }
      /// <summary>
      /// On success, opens the share dialog and restores the record button; Time.timeScale stays at
      /// 0 until HandleActionShareDialogFinished. On failure the saved scale is restored here,
      /// since no share dialog follows.
      /// </summary>
      void HandleActionRecordStoped (SA.Common.Models.Result res) {
            if(res.IsSucceeded) {
                  Singleton<ISN_ReplayKit>.Instance.ShowVideoShareDialog();
                  replayRecording = false;

			recordBtnPauseMenu.IsVisible = true;
			recordBtnPauseMenu.IsInteractive = true;
			pauseBtnPauseMenu.IsVisible = false;
			pauseBtnPauseMenu.IsInteractive = false;
				DLog.Log ("Record was sucssesfully stopped");
			}
			else {
				DLog.Log ("Record stop failed: " + res.Error.Code + " : " + res.Error.Message);
				Time.timeScale = origTimeScale;
			}
      }
      /// <summary>
      /// An empty Sources list means the player shared nowhere; in either case the time scale saved
      /// by StopRecording is restored.
      /// </summary>
      void HandleActionShareDialogFinished (ReplayKitVideoShareResult res) {
			if(res.Sources.Length > 0)  {
				foreach(string s in res.Sources)  {
					DLog.Log("Success: User has shared the video to:" + s);
				}
			} 
			else  {
				DLog.Log("Fail: User declined video sharing!");
			}
            Time.timeScale = origTimeScale;
      }

      void HandleActionRecordInterrupted (SA.Common.Models.Error res) {
            Debug.Log ("Video was interrupted with error: " + res.Code + " : " + res.Message);
      }

      /// <summary>
      /// Starts a Play Games capture. It runs only when the reachability status is NetVerified;
      /// otherwise the unavailable menu appears at once. The checks run in nested callbacks:
      /// capabilities, then IsCaptureSupported, then IsCaptureAvailable for File mode, and only a
      /// yes from all of them opens the capture overlay.
      /// </summary>
      public void StartRecording() {
            bool prohibited = InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;

            if(prohibited) {
            	// Starts true and is cleared only when capabilities were read and one is missing,
            	// so a failed capabilities request still goes on to the support check.
            	bool available = true;

            	PlayGamesPlatform.Instance.Video.GetCaptureCapabilities((capStatus, capabilities) => {
            		bool capSuccess = CommonTypesUtil.StatusIsSuccess(capStatus);
                  DLog.Log("Recording start Success?" + capSuccess);
            		if (capSuccess) {
            			//if the API is supported and all these capabilities are present
            			if (capabilities.IsCameraSupported &&
            				capabilities.IsMicSupported &&
            				capabilities.IsWriteStorageSupported &&
            				capabilities.SupportsCaptureMode(VideoCaptureMode.File) &&
            				capabilities.SupportsQualityLevel(VideoQualityLevel.SD))   {
            				
            				//we want to use Capture
            				DLog.Log("All requested capabilities are present.");
            				available = true;
            			} 	else  	{
            				
            				//if anything is not present, we won't start capturing
            				available = false;
            				DLog.Log("Capabilities are not there for recording");
                              DLog.Log("Camera support: " + capabilities.IsCameraSupported);
                              DLog.Log("Write storage: " + capabilities.IsWriteStorageSupported);
                              DLog.Log("Capture mode: " + capabilities.SupportsCaptureMode(VideoCaptureMode.File));
                              DLog.Log("Quality level: " + capabilities.SupportsQualityLevel(VideoQualityLevel.SD));
            			}
            		}
            		else {
            			//request has failed, log the error
            			DLog.Log("Error: " + capStatus.ToString());
            		}
                  DLog.Log("Recording start available? " + available);
            	if (available) {
            		//we check to see whether the support exists and if capture is available
            		if(PlayGamesPlatform.Instance.Video.IsCaptureSupported())  
                              {
            			PlayGamesPlatform.Instance.Video.IsCaptureAvailable(VideoCaptureMode.File, (status, isAvailable) => {
            				bool success = CommonTypesUtil.StatusIsSuccess(status);
                                    DLog.Log("Recording part 2 Success?" + success);
            				if (success) {
            					//if it is available, start the capture overlay
            					if (isAvailable) {
            						PlayGamesPlatform.Instance.Video.ShowCaptureOverlay();
            					}
            					else {
            						Debug.Log("Video capture is unavailable. Is the overlay already open?");
                                                DLog.Log("Bringing in unavailable menu");
										// Each of the four failure branches shows the menu the
										// same way: full opacity, visible, interactive, with the
										// exit button enabled and redrawn by Invalidate.
										unavailableMenu.Opacity = 1;
										unavailableMenu.IsVisible = true;
										unavailableMenu.IsInteractive =true;
										exitBtn.IsInteractive = true;
                                                exitBtn.Invalidate();
                                          }
                                    }
                                    else {
                                          //notify that the request was not successful, log
                                          Debug.Log("Error: " + status.ToString());
                                          DLog.Log("Bringing in unavailable menu");
                                          unavailableMenu.Opacity = 1;
                                          unavailableMenu.IsVisible = true;
                                          unavailableMenu.IsInteractive =true;
                                          exitBtn.IsInteractive = true;
                                          exitBtn.Invalidate();
            				}
            			});
            		}
            	} 
            	else {
            		//if either of the above wasn't available, or a capability was not present, show the error dialog
                        DLog.Log("Bringing in unavailable menu");
                        unavailableMenu.Opacity = 1;
                        unavailableMenu.IsVisible = true;
                        unavailableMenu.IsInteractive =true;
                        exitBtn.IsInteractive = true;
                        exitBtn.Invalidate();
                  }
            	});
            }
            else {
                  DLog.Log("Bringing in unavailable menu");
                  unavailableMenu.Opacity = 1;
                  unavailableMenu.IsVisible = true;
                  unavailableMenu.IsInteractive =true;
                  exitBtn.IsInteractive = true;
			exitBtn.Invalidate();
            }
      }

      /// <summary>
      /// Saves and zeroes Time.timeScale, then runs a garbage collection and asks ISN_ReplayKit to
      /// stop. The result comes back through HandleActionRecordStoped.
      /// </summary>
      public void StopRecording() {
            origTimeScale = Time.timeScale;
            Time.timeScale = 0;
            GC.Collect();
            Singleton<ISN_ReplayKit>.Instance.StopRecording();
      }

      /// <summary>
      /// Disables the exit button and plays the out tween; UnavailableTweensDone hides the menu,
      /// and each branch that shows the menu enables the button again.
      /// </summary>
      public void ExitUnavailableMenu() {
		exitBtn.IsInteractive = false;
		replayOut.Play();
      }

	public void UnavailableTweensDone() {
		unavailableMenu.IsVisible =false;
		unavailableMenu.IsInteractive = false;
	}
}
