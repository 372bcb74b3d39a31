// The start's "GuiScene" builder: Gui2 with every view, each view's own parts, and the GUI camera.
using UnityEngine;

namespace Host
{
	public static class GuiScene
	{
		public static void Build()
		{
			GameObject root = Scenes.Root("Gui2", typeof(Gui2));
			Gui2 gui = root.GetComponent<Gui2>();
			Scenes.Fill(gui);
			Scenes.Fill(Scenes.Child(root, "DebugView", typeof(DebugView)).GetComponent<DebugView>());
			Camera camera = gui.GuiCamera;
			camera.orthographic = true;
			camera.depth = 1;
			camera.transform.localPosition = new Vector3(0, 0, -10);
			foreach (GameObject slot in new[] { gui.CharacterSelectView.PreviousCharacter, gui.CharacterSelectView.CurrentCharacter, gui.CharacterSelectView.NextCharacter })
				slot.AddComponent<Gui2View>();
			Scenes.Child(gui.TapTutorialView.TapButton.gameObject, "Label", typeof(TMPro.TextMeshPro), typeof(MeshRenderer));
			gui.PowerUpStoreView.RestoreButton.transform.SetParent(gui.PowerUpStoreView.RestoreButtonPad.transform, false);
			// The run's views that draw through a renderer or sample a clip.
			gui.ReviveView.Timer.AddComponent<MeshRenderer>();
			gui.DrillCounterView.CounterAnimation.clip = new AnimationClip();
			gui.BounceCounterView.CounterAnimation.clip = new AnimationClip();
			gui.ComboCounterView.TimerAnimation.clip = new AnimationClip();
			gui.DownloadingView.ProgressAnimation.clip = new AnimationClip { name = "Progress" };
			// The views whose code plays their outro without hiding them: the outro hides them.
			Sequence<FGuiHideEvent>(gui.BackButtonView, "Outro");
			Sequence<FGuiHideEvent>(gui.ReviveView, "Outro");
			Sequence<FGuiHideEvent>(gui.PowerUpsView, "Outro1");
			Sequence<FGuiHideEvent>(gui.PowerUpsView, "Outro2");
			// The run's messages: each shows for a second and a half, then hides.
			Scenes.Child(gui.HighStakesView.gameObject, "HighStakesMessage", typeof(Flux.FSequence)).GetComponent<Flux.FSequence>().Length = 90;
			Sequence<FGuiHideEvent>(gui.GrabPieceView, "Intro").StartFrame = 90;
			// The views whose intro sends them messages (Flux's message events), in the order their code reads them.
			Messages(gui.WinView, "Intro", "ScoreCount", "Coins", "Wait");
			Messages(gui.WinView, "IntroNoCoins", "Wait");
			Messages(gui.EndlessLoseView, "Intro", "ScoreCount", "ShowLeaderboard");
			Sequence<FGuiUpdateText>(gui.CoinCounterView, "Increment");
			// The score rows' clips.
			gui.WinView.ScoreCount.AddComponent<Animation>();
			gui.EndlessLoseView.ScoreCount.AddComponent<Animation>();
			// The runner shows LoseView when no video is available and LoseWithVRView when one is: LoseView holds no ad
			// offers, and EndlessLoseView's are the ad replay view's (its Start takes them).
			foreach (LoseView lose in new[] { gui.LoseView, gui.EndlessLoseView })
				foreach (Component offer in new Component[] { lose.RetryBouncyButton, lose.RetryDrillButton, lose.RetryBouncyContainer.transform, lose.RetryDrillContainer.transform })
					Object.DestroyImmediate(offer.gameObject);
			// Buttons inside the containers their views' code shows or hides: the lose views' menu button (the runner) and
			// ad offers, the ad replay's offers, the revive's ad, the pause menu, the store process's way back, the endless
			// leaderboard's login.
			LoseView vr = gui.LoseWithVRView;
			EndlessAdReplayView replay = gui.EndlessAdReplayView;
			var nested = new (Component, GameObject)[] {
				(gui.LoseView.MenuButton, gui.LoseView.MenuButtonContainer), (gui.EndlessLoseView.MenuButton, gui.EndlessLoseView.MenuButtonContainer),
				(vr.MenuButton, vr.MenuButtonContainer), (vr.RetryBouncyButton, vr.RetryBouncyContainer), (vr.RetryDrillButton, vr.RetryDrillContainer),
				(replay.BounceButton, replay.BounceContainer), (replay.DrillButton, replay.DrillContainer),
				(gui.ReviveView.ReviveWithAdButton, gui.ReviveView.ReviveWithAddContainer), (gui.StoreProcessView.BackButton, gui.StoreProcessView.BackButtonRoot),
				(gui.PauseView.MenuButton, gui.PauseView.PauseMenu), (gui.PauseView.RetryButton, gui.PauseView.PauseMenu), (gui.PauseView.ContinueButton, gui.PauseView.PauseMenu),
				(gui.EndlessLoseView.FacebookLoginButton, gui.EndlessLoseView.CheckLeaderboardView.gameObject) };
			foreach ((Component part, GameObject container) in nested)
				part.transform.SetParent(container.transform, false);
			// Nobody is signed in at launch: the settings offer the login alone (the view's code shows them by the sign-in).
			gui.SettingsView.FacebookLogout.gameObject.SetActive(false);
			// The distance counters' texts as saved in the scene: InGameCounterView makes its format of "83m".
			gui.CounterView.Counter.text = gui.CounterView.EndlessCounter.text = "83m";
			// The leaderboard lists' rows scroll with their content, in a window ten rows high.
			foreach (LeaderboardViewList list in new[] { gui.EndlessLoseView.LeaderboardView.FriendsList, gui.EndlessLoseView.LeaderboardView.GlobalList })
			{
				list.ItemTemplate.transform.SetParent(list.Content, false);
				// The plane that shows the player's profile picture (LeaderboardViewList.UserImage).
				Scenes.Child(list.ItemTemplate.gameObject, "AvatarPlane", typeof(MeshRenderer));
				list.Window = new Bounds(new Vector3(0, -4, 0), new Vector3(4, 8.5f, 1));
			}
			Layout(root, 0);
			// The power-up store's ItemBase low on the screen, with its buttons: its Start stacks the other three items
			// above it (ItemDelta apart), and they stay on screen too.
			PowerUpStoreItemView item = gui.PowerUpStoreView.ItemBase;
			item.transform.position = root.transform.position + new Vector3(6, -4.5f, 0);
			item.BuyButton.transform.position = item.transform.position;
			item.EquipButton.transform.position = item.transform.position + new Vector3(0.5f, 0, 0);
			Scenes.Activate(root);
		}

		/// A view's named sequence (scene content) with one event of type T at its first frame, acting on the view.
		public static T Sequence<T>(Gui2View view, string name) where T : Flux.FEvent
		{
			GameObject track = Scenes.Child(Scenes.Child(view.gameObject, name, typeof(Flux.FSequence)), "Track", typeof(Flux.FTrack));
			track.GetComponent<Flux.FTrack>().Owner = view.transform;
			return track.AddComponent<T>();
		}

		static void Messages(Gui2View view, string name, params string[] messages)
		{
			for (int i = 0; i < messages.Length; i++)
			{
				FGuiMessageEvent e = i == 0 ? Sequence<FGuiMessageEvent>(view, name) : view.transform.Find(name + "/Track").gameObject.AddComponent<FGuiMessageEvent>();
				e.StartFrame = i;
				e.Message = messages[i];
			}
		}

		/// Gives every button and scroll view under root a 2D collider on the "Gui" layer at its own cell of a grid in front
		/// of the GUI camera (cells from index first on), so that a touch there reaches that button alone.
		public static int Layout(GameObject root, int first)
		{
			int i = first;
			foreach (Gui2View button in root.GetComponentsInChildren<Gui2View>(true))
			{
				if (!(button is Gui2Button || button is ScrollView)) continue;
				button.gameObject.layer = LayerMask.NameToLayer("Gui");
				button.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.45f, 0.45f);
				button.transform.position = root.transform.position + new Vector3(-8.5f + (i % 35) * 0.5f, 4.75f - (i / 35) * 0.5f, 0);
				i++;
			}
			return i;
		}
	}
}
