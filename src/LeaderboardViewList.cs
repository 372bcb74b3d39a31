/*
 * Scrollable leaderboard list: ShowScores clones the template row once per score and stacks the
 * rows by ItemDelta. It highlights the player's own row, scrolls to it, and starts loading each
 * profile picture. Update deactivates rows outside the scroll window. Picture textures are kept
 * per row index and reused across refreshes.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LeaderboardViewList : ScrollView {
	public LeaderboardViewItem ItemTemplate;
	public Material SelectedMaterial;
	
	public Vector3 ItemDelta = new Vector3(0, -0.83f, 0);
	public float MarginBottom = 0.2f;
	private Material originalMaterial;
	
	/// <summary>
	/// Index 0 is the template; later entries are its clones.
	/// </summary>
	private LeaderboardViewItem[] Items;

	protected override void Start () {
		base.Start ();

		Items = new[] { ItemTemplate };
		originalMaterial = ItemTemplate.Name.GetComponent<Renderer>().sharedMaterial;
	}
	
	public void DestroyItems() {
		if (Items == null) return;
		ItemTemplate.gameObject.SetActive(false);
		// Clones are destroyed, but the template is only hidden, since ShowScores reuses it.
		for(int i=1; i<Items.Length; i++) Destroy(Items[i].gameObject);
		Items = null;
	}
	List<Texture2D> profilePictures = new List<Texture2D>();
	
	public void ShowScores(List<PlayerScore> scores) {
		DestroyItems();
		
		// With no scores the array stays empty and the template stays hidden.
		Items = new LeaderboardViewItem[scores.Count];
		
		if (scores.Count == 0) return;
		Items[0] = ItemTemplate;
		for (int i=0; i<Items.Length; i++) {
			if (i > 0) {
				Items[i] = Instantiate(Items[0]);
				Items[i].transform.parent = Items[i-1].transform.parent;
				Items[i].transform.localPosition = Items[i-1].transform.localPosition + ItemDelta;
				Items[i].transform.localScale = Items[i-1].transform.localScale;
			}
			Items[i].gameObject.SetActive(true);
			
			
			Items[i].Name.text = scores[i].playername;
			if (scores[i].playerid == FB.UserId) {
				Vector3 p = Content.localPosition;
				// Raises the content so the player's row sits one row below the top, e.g. a row at
				// y -4.15 with ItemDelta -0.83 lifts the content by 3.32.
				p.y -= Items[i].transform.localPosition.y - ItemDelta.y;
				Content.localPosition = p;
				Items[i].Name.GetComponent<Renderer>().sharedMaterial = SelectedMaterial;
			} else {
				Items[i].Name.GetComponent<Renderer>().sharedMaterial = originalMaterial;
			}
			Items[i].Position.text = scores[i].rank.ToString("N0");
			Items[i].Score.text = scores[i].points.ToString("N0");
			
			RunCoroutine(UserImage(scores[i].playerid, Items[i], i));
		}
		
		// Rows times spacing plus the margin, e.g. 10 rows give a height of 8.3 + 0.2 = 8.5.
		ContentSize = -((float)Items.Length * ItemDelta);
		ContentSize.y += MarginBottom;
	}
	
	private IEnumerator UserImage(string userId, LeaderboardViewItem item, int index) {
		
		Texture2D picture;
		// One texture per row index, created on first use and overwritten on later loads.
		if (index >= profilePictures.Count) {
			picture = new Texture2D(128, 128, TextureFormat.ARGB32, true);
			profilePictures.Add(picture);
		}
		else {
			picture = profilePictures[index];
		}
		
		string cacheDir = Application.persistentDataPath + "/profilecache/";
		string localName = cacheDir + userId;
		if (!Directory.Exists(cacheDir)) Directory.CreateDirectory(cacheDir);

		WWW request;
		// A file in the profile cache is read if present; otherwise the picture is requested from
		// the Graph API.
		if (File.Exists(localName)) {
			request = new WWW("file://" + localName);
		}
		else {
			request = new WWW("https://graph.facebook.com/" + userId + "/picture?type=square");
		}
		
		while (!request.isDone) yield return TickerWait.ForSeconds(0.1f, TickerPriority.First);
		// Failed loads keep whatever texture the row showed before; a row destroyed meanwhile
		// (the scores refreshed or cleared) takes no picture.
		if (request.error != null || item == null) { request.Dispose(); yield break; }

		Component avatar = item.FindChild("AvatarPlane");
		
		request.LoadImageIntoTexture(picture);
		request.Dispose();
		avatar.GetComponent<Renderer>().material.mainTexture = picture;
		
	}

	protected override void Update () {
		base.Update();
	
		if (Items == null) return;
		
		// A row stays active only while it overlaps the window: its top y must be above the window
		// bottom and its bottom y2 below the window top.
		for (int i=0; i<Items.Length; i++) {
			float y = Items[i].transform.localPosition.y + Content.localPosition.y;
			float y2 = y + ItemDelta.y;
			Items[i].gameObject.SetActive(y2 < Window.max.y && y > Window.min.y);
		}
	}
}
