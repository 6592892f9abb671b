using UnityEngine;

/// <summary>
/// A level marker on the map: its number, look, stars and the photo of the user who is on it.
/// </summary>
public class LevelPlaceholder : MonoBehaviour {

	public delegate void SendClick(int level_id);
	public event SendClick MouseClick;

	public UISprite       sprite;
	public UILabel        number_txt;
	public UISprite       stars;
	public UITexture      photo;

	[HideInInspector]
	public Transform      tr;
	[HideInInspector]
	public int            level_id;
	[HideInInspector]
	public AvatarPosition avatarPosition;

	private const float   PHOTO_OFFSET = 40.0f;

	void Awake () {
		tr = transform;
	}

	/// <summary>
	/// Also names the object "Level" + id, so it can be found by its level.
	/// </summary>
	public void SetLevelId(int id) {
		level_id = id;
		gameObject.name = "Level" + id;
		number_txt.text = id.ToString();
	}

	public void LookNormal() {
		sprite.spriteName = "level_normal";
	}

	public void LookNew() {
		sprite.spriteName = "level_new";
	}

	public void LookDisabled() {
		sprite.spriteName = "level_disabled";
	}

	/// <summary>
	/// Shows 0 to 3 stars as the sprite "stars_" + count.
	/// </summary>
	public void ShowStars(int count) {
		stars.spriteName = "stars_" + count;
	}

	/// <summary>
	/// Shows the user's photo once it is loaded; a user with no photo path shows none.
	/// </summary>
	public void ShowPhoto(string path, UserVO user) {
		if (string.IsNullOrEmpty(path)) {
			return;
		}

		user.GetFriendsTexture(OnPhotoLoaded);
		user.Refresh();
	}

	private void OnPhotoLoaded(UserVO user) {
		photo.mainTexture = user.GetFriendsTexture();

		if (avatarPosition == AvatarPosition.Left) {
			photo.transform.localPosition = new Vector3(-PHOTO_OFFSET, 0, -1);
		} else if (avatarPosition == AvatarPosition.Right) {
			photo.transform.localPosition = new Vector3(PHOTO_OFFSET, 0, -1);
		} else {
			photo.transform.localPosition = new Vector3(0, -PHOTO_OFFSET, -1);
		}

		NGUITools.SetActive(photo.gameObject, true);
	}

	/// <summary>
	/// NGUI sends this when the marker is clicked.
	/// </summary>
	void OnClick () {
		if (MouseClick != null) {
			MouseClick(level_id);
		}
	}
}
