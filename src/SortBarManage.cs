/*
 * Drives a sort bar with two layouts: the top layout has three sort options and the category
 * layout has two. SetSortBar shows one button per option with that option's sprite at its own
 * size, hides the rest, sets the grid's column count and selects the first button. Selecting a
 * button moves the arrow under it and writes the option's label into the text bar.
 */
using UnityEngine;

public class SortBarManage : MonoBehaviour
{
	public GameObject arrow;
	public GameObject textBarLabel;
	public GameObject[] buttons;
	public UIGrid grid;
	public bool isTopSortBar;

	/// <summary>
	/// Each row holds a label and a sprite name; row index plus 1 matches the number at the start
	/// of the button's name.
	/// </summary>
	private readonly string[,] top =
	{
		{ "新着", "sort_new" },
		{ "おすすめ", "sort_recommend" },
		{ "履歴", "sort_history" }
	};
	
	private readonly string[,] category =
	{
		{ "新着", "sort_new" },
		{ "カナ順", "sort_AtoZ" }
	};

	// Use this for initialization
	void Start ()
	{
		// Only the label is set here; the buttons keep their setup until SetSortBar runs.
		isTopSortBar = true;
		SetTextBarText (top [0, 0]);
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	public void SetSortBar(bool isTop)
	{
		isTopSortBar = isTop;
		string[,] bar = isTop ? top : category;
		for ( int i = 0; i < buttons.Length; i++ )
		{
			if ( i < bar.GetLength( 0 ) )
			{
				string spriteName = bar[ i, 1 ];
				UIButton button = buttons[ i ].GetComponent<UIButton>();
				button.normalSprite = spriteName;
				UISprite sprite = buttons[ i ].GetComponent<UISprite>();
				UIRect uiRect = sprite.GetComponent<UIRect>();
				// The position is saved and restored around SetRect so that resizing to the
				// sprite's size does not shift the button.
				Vector3 position = uiRect.transform.localPosition;
				UISpriteData spriteData = sprite.GetAtlasSprite();
				uiRect.SetRect( 0, 0, spriteData.width, spriteData.height );
				uiRect.transform.localPosition = position;
				buttons[ i ].SetActive( true );
			}
			else
			{
				buttons[ i ].SetActive( false );
			}
		}

		grid.maxPerLine = bar.GetLength( 0 );
		grid.Reposition();
		SortButtonOnClickHandler (buttons [0]);
	}
	
	public void SortButtonOnClickHandler (GameObject button)
	{
		Vector3 p = button.transform.localPosition;
		p.y = arrow.transform.localPosition.y;
		arrow.transform.localPosition = p;

		// Button names must start with a 1-based number followed by an underscore; a name starting
		// 2_ selects row 1, and other names make int.Parse throw.
		int buttonNumber = int.Parse (button.name.Split ('_') [0]);
		string name = isTopSortBar ? top [buttonNumber - 1, 0] : category [buttonNumber - 1, 0];
		SetTextBarText (name);
	}

	private void SetTextBarText(string name)
	{
		UILabel label = textBarLabel.transform.GetComponent<UILabel>();
		label.text = name;
	}
}
