/*
 * Fetches the user, then shows a continue prompt with their miracle fruit count and a sound. Show
 * stores the game id and callback that UseMiracleFruits later needs; a successful continue passes
 * the result to that callback and hides the box. Buying fruit in the shop reloads the count, and
 * retiring goes to game over.
 */
using UnityEngine;
using System;
using App.Data;
using App.Model;
using App.Controller;

namespace App.Widget {
	public class ContinueBox : SingletonWidget<ContinueBox> {

		public UILabel miracleFruitsLabel;
		public PopupController_shop shop;
		public AudioSource continueAudioSource;
		public AudioClip soundOnShow;
		public AudioClip soundOnContinue;

		int gameId;
		User user;
		/// <summary>
		/// Set by Show and invoked after a successful continue, so Show must run before
		/// UseMiracleFruits.
		/// </summary>
		Action<ContinueGameResult> callback;

		public void Show(int gameId_, Action<ContinueGameResult> callback_) {
			gameId = gameId_;
			callback = callback_;
			NorridorApi.Instance.GetUser((r) => {
				if (r.Success) {
					user = (User)r;
					// The "000" format pads to three digits, so 7 shows as 007.
					miracleFruitsLabel.text = user.miracle_fruits.ToString("000");
					gameObject.SetActive(true);
					PlaySound(soundOnShow);
				} else {
					MessageBox.ShowError(r, null);
				}
				Loading.Close();
			});
		}

		public void Close() {
			gameObject.SetActive(false);
		}

		void PlaySound(AudioClip clip) {
			// Stopping first lets the new clip replace one still playing.
			continueAudioSource.Stop();
			continueAudioSource.clip = clip;
			continueAudioSource.Play();
		}

		// コンティニューボタン
		public void UseMiracleFruits() {
			// Checks the count cached at the last fetch, so zero fruits stops before any request.
			if (user.miracle_fruits <= 0) {
				MessageBox.ShowError(Localization.Get("miracle_fruits_is_nothing"), ErrorHandleType.Interruption, null);
				return;
			}
			NorridorApi.Instance.ContinueGame((r) => {
				if (r.Success) {
					PlaySound(soundOnContinue);
					// Refreshes the user with no callback.
					NorridorApi.Instance.GetUser(null, false, true);
					callback((ContinueGameResult)r);
					Close();
				} else {
					MessageBox.ShowError(r, null);
				}
				Loading.Close();
			}, gameId, Session.GameToken);
		}

		// 奇跡の果実追加ボタン
		public void ShowShop() {
			shop.Show(kItemKind.MiracleFruit);
		}

		public void OnBuyItemFinished() {
			shop.Close();
			// The box stays active while the user reloads.
			ReloadUser();
		}

		// リタイアボタン
		public void Retire() {
			continueAudioSource.Stop();
			Close();
			GameController.Instance.OnGameOver();
		}

		void ReloadUser() {
			NorridorApi.Instance.GetUser((r) => {
				if (r.Success) {
					user = (User)r;
					miracleFruitsLabel.text = user.miracle_fruits.ToString("000");
					gameObject.SetActive(true);
				} else {
					MessageBox.ShowError(r, null);
				}
				Loading.Close();
			}, false, true);
		}

	}
}
