/*
 * Runs a square number board where a tap on a block flood-fills the orthogonal neighbours holding
 * the value passed with the tap plus one (plus two or minus one with a prop). A group of three or
 * more slides into the tapped block, which rises, and TidyBoard then drops blocks down each column
 * and spawns new ones, after which AutoCheck merges any fresh group. Smaller groups cost one life
 * icon. The counters numNeedToMove and comboNum carry state between tween callbacks to detect when
 * a batch ends, canClick gates input meanwhile, and enabling input saves everything to a SaveData
 * file.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Text;
using System.IO;
using System;

public class HitUp : MonoBehaviour
{
	public GameObject block;
	public Transform board;
	public Transform hpBar;
	public GameObject hp;
	/// <summary>
	/// Life icons in slot order; hps.Count is the number of lives left, saved as hpnum and checked
	/// before every tap.
	/// </summary>
	List<GameObject> hps;
	public GameObject scoreBg;
	public GameObject bestScoreBg;
	public GameObject gameContol;

	public int boardSize = 5;
	float boardWidth;
	float blockWidth;
	float blockSpace;
	public float hpWidth;
	float hpSpace;
	List<Vector3> hpPoses;
	/// <summary>
	/// Board-local offsets of each row or column centre; the same list supplies x for columns and y
	/// for rows, so row 0 sits at the bottom.
	/// </summary>
	List<Vector3> referPoses;
	/// <summary>
	/// Cell centres indexed row * boardSize + column, built once in Init.
	/// </summary>
	List<Vector3> blockPoses;
	/// <summary>
	/// One spawn point per column, a block width above the top row, where TidyBoard creates refill
	/// blocks.
	/// </summary>
	List<Vector3> blockSpawners;
	/// <summary>
	/// Blocks by cell index; an entry is null between a block's removal and TidyBoard filling its
	/// cell.
	/// </summary>
	List<Block> blocks;
	Sprite[] numSprites;

	public static HitUp instance;
	bool canClick;
	/// <summary>
	/// Counts outstanding DoDel or TidyMove callbacks; the callback that brings it to zero runs the
	/// next step.
	/// </summary>
	int numNeedToMove;
	List<int> inputIdxCache;
	/// <summary>
	/// Cell indexes grouped by block value for the end-of-game scoring sequence, kept in ascending
	/// value order.
	/// </summary>
	Dictionary<int, List<int>> gameoverIdxCache;
	bool isGameing;
	/// <summary>
	/// Current score; SetScore must be used so the label and its background also update.
	/// </summary>
	[HideInInspector]
	public int score;
	/// <summary>
	/// Highest block value when the game settled, shown on the game-over dialog.
	/// </summary>
	int blkMaxValue;
	int bestScore;
	/// <summary>
	/// Upper reference for the plus-two prop: it applies only to blocks up to bestBlockValue - 2,
	/// which is 3 while this is 5.
	/// </summary>
	int bestBlockValue;
	public Text bestScoreText;
	public Image bestScoreBlk; //最值得
	public Text bestScoreBlkVal;//最值得value
	bool isNewBestScore;
	public string nameOfSaveData;
	public GameObject buttonPause;
	public GameObject pauseUI;
	public GameOverDlg gameoverUI;
	int historyPureScore;
	int historyPureBlock;
	public Text scoreText;
	/// <summary>
	/// Number of merges in the current tap's chain; reset per tap and raised once per finished
	/// group.
	/// </summary>
	int comboNum;
	int comboGameOver;
	//战况记录
	//连击数记录历史和当前记录
	int historyCombo5;
	int historyCombo10;
	int historyCombo15;
	int historyCombo20;
	int curCombo5;
	int curCombo10;
	int curCombo15;
	int curCombo20;

	public int powerMax;
	public int timeRemain;//倒计时
	public int scoreGoal;
	public Text tmLmt;
	public GameObject flyScore;
	bool winState;
	List<int> editBlks;
	Sequence editSq;
	public Image goAnim;
	//发光特德
	public ParticleSystem comboPS;
	public Image[] comboAnim;//5,10,15,20
	public Text ComboTxt5;
	public Text ComboTxt10;
	public Text ComboTxt15;
	public Text ComboTxt20;
	public Text bestScoreTxt;
	public Text bestScoreBlkTxt;
	[HideInInspector]
	public bool showHelpUI;
	public GameObject mask;
	public GameObject tableBg;
	public GameObject[] scale;
	public GameObject animPfb;
	public GameObject propGlow;
	public GameObject glowPfbs;
	public Transform glowPfbsPrent;
	[HideInInspector]
	public int rewardTimes;
	/// <summary>
	/// Taps made this game; while under 10 (and comboNum under 15) refill values are limited to 1
	/// to 3.
	/// </summary>
	private int clickCount = 0;
	public Sprite hponeSp;
	public Sprite hplastSp;
	public GameObject vipButton;
	public GameObject menuBtn;
	int delBlkVal;
	[HideInInspector]
	public bool reRenewFirst;
	public GameObject smashP;
	/// <summary>
	/// Count of 5s placed while building a new board; once two exist, 5 is left out of the choices.
	/// </summary>
	int count5;
	/// <summary>
	/// Gift-box energy awarded by the latest combo milestone, added and cleared once the board
	/// settles.
	/// </summary>
	int treBoxCombo = 0;
	List<GameObject> pfbs;
	/// <summary>
	/// Cell targeted by the pending smash, kept in a field because the Invoke-ed callbacks take no
	/// arguments.
	/// </summary>
	int bidx;
	GameObject sp;



	/// <summary>
	/// Keeps the first instance as the shared singleton, prepares empty collections with input off,
	/// and computes the layout here so positions exist before Start loads a saved board.
	/// </summary>
	void Awake ()
	{
		if (instance == null) {
			instance = this;

		}
		if (numSprites == null) {
			numSprites = Resources.LoadAll<Sprite> ("Numbers");
		}
		SetClickEnable (false);
		hpPoses = new List<Vector3> ();
		referPoses = new List<Vector3> ();
		blockPoses = new List<Vector3> ();
		blockSpawners = new List<Vector3> ();
		blocks = new List<Block> ();
		hps = new List<GameObject> ();
		editBlks = new List<int> ();
		numNeedToMove = 0;
		score = 0;
		inputIdxCache = new List<int> ();
		gameoverIdxCache = new Dictionary<int, List<int>> ();
		Init ();
	}

	void Start ()
	{
		InitState ();
	}

	void OnDisable ()
	{
		SaveGameData ();
		if (pauseUI != null && pauseUI.activeSelf) {
			pauseUI.SetActive (false);
		}
	}

	void Update ()
	{
		// On release, the 2D collider under the pointer is found; only objects tagged Block get
		// OnHit, which is handed OnBlockHit as its callback.
		if (Input.GetMouseButtonUp (0) && canClick) {
			Collider2D col = Physics2D.OverlapPoint (Camera.main.ScreenToWorldPoint (Input.mousePosition));
			if (!col)
				return;
			if (col.gameObject.tag == "Block") {

				col.gameObject.GetComponent<Block> ().OnHit (OnBlockHit);
			}
		} else if (Input.GetMouseButtonDown (0) && canClick) {
			Collider2D col = Physics2D.OverlapPoint (Camera.main.ScreenToWorldPoint (Input.mousePosition));
			if (col) {
			}
		}
	}

	/// <summary>
	/// Derives spacing so boardSize blocks with equal gaps at both ends fill the board width. For
	/// example a 1000-wide board with 180-wide blocks and boardSize 5 gives blockSpace (1000 - 900)
	/// / 6 ≈ 16.7, and column 0 centres at 16.7 + 90 - 500 ≈ -393.3, so the grid is centred on the
	/// board.
	/// </summary>
	void Init ()
	{
		hpPoses.Clear ();
		referPoses.Clear ();
		blockPoses.Clear ();
		blockSpawners.Clear ();
		RectTransform boardRt = board.GetComponent<RectTransform> ();
		RectTransform hpRt = hp.GetComponent<RectTransform> ();
		RectTransform hpBarRt = hpBar.GetComponent<RectTransform> ();

		boardWidth = boardRt.rect.size.x;
		blockWidth = block.GetComponent<RectTransform> ().rect.size.x;

		hp.GetComponent<RectTransform> ().sizeDelta = new Vector2 (hpWidth, hp.GetComponent<RectTransform> ().sizeDelta.y);
		// Five life icons with four equal gaps span the bar width.
		hpSpace = (hpBarRt.rect.size.x - hpWidth * 5) / 4;
		Debug.Log ("data:" + boardWidth + "blockwidth:" + blockWidth);
		blockSpace = (boardWidth - blockWidth * boardSize) / (boardSize + 1);
		for (int j = 0; j < boardSize; j++) {
			referPoses.Add (new Vector3 (blockSpace + blockWidth / 2 + (blockSpace + blockWidth) * j - boardWidth / 2, 0, 0));
			hpPoses.Add (new Vector3 ((hpSpace + hpWidth) * j, 0, 0));
		}
		for (int i = 0; i < boardSize; i++) {
			for (int j = 0; j < boardSize; j++) {
				// Row i takes referPoses[i] as y, so index 0 is the bottom-left cell and indexes
				// grow rightward, then upward.
				blockPoses.Add (new Vector3 (referPoses [j].x, referPoses [i].x, 0));
			}
		}
		for (int j = 0; j < boardSize; j++) {
			blockSpawners.Add (new Vector3 (referPoses [j].x, referPoses [boardSize - 1].x + blockWidth, 0));
		}
	}

	public void FirstStart ()
	{
		reRenewFirst = true;
	}

	/// <summary>
	/// Pops the start image from zero to 1.5 scale in 0.3 s, holds 0.3 s, fades over 0.3 s, then
	/// hides it and restores full alpha so the next play starts visible.
	/// </summary>
	public void GoAnim ()
	{
		comboPS.Play ();
		SoundController.instance.PlayGameStartReady ();
		goAnim.gameObject.SetActive (true);
		goAnim.gameObject.transform.localScale = new Vector3 (0, 0, 1);
		goAnim.transform.DOScale (new Vector3 (1.5f, 1.5f, 1), 0.3f).OnComplete (delegate {
			goAnim.DOFade (0, 0.3f).SetDelay (0.3f).OnComplete (delegate {
				goAnim.gameObject.SetActive (false);
				goAnim.color = new Color (goAnim.color.r, goAnim.color.g, goAnim.color.b, 1);

			});

		});
	}

	/// <summary>
	/// With restore false this builds a fresh game: combos, score, props, gift energy, five life
	/// icons and a newly filled board are reset, then saved. With restore true the existing board
	/// and score stay and only the best-score display is refreshed. Input returns 0.1 s later
	/// unless the help UI is showing.
	/// </summary>
	public void ReNew (bool restore = false)
	{
		count5 = 0;
		isGameing = true;
		winState = false;
		editBlks.Clear ();
		// If the pause button is hidden, OnGameContinue closes the pause and continue dialogs
		// after 0.1 s.
		if (!buttonPause.activeSelf) {
			OnGameContinue ();
		}
		powerMax = 5;
		tmLmt.gameObject.SetActive (false);
		if (!restore) {
			GifBoxEnergy.instance.SetProgress (0);
			clickCount = 0;
			PropController.instance.ResetProp ();
			curCombo5 = 0;
			curCombo10 = 0;
			curCombo15 = 0;
			curCombo20 = 0;
			SetScore (0);
			bestBlockValue = 5;
			Debug.Log ("reRenewFirst" + reRenewFirst);
			// FirstStart sets reRenewFirst, which skips the start animation.
			if (!reRenewFirst) {
				GoAnim ();
			} 

			isNewBestScore = false;
			foreach (var o in hps) {
				if (o != null) {
					UnityEngine.Object.Destroy (o);
				}
			}
			hps.Clear ();
			for (int i = 0; i < boardSize; i++) {
				GameObject o = Instantiate (hp, hpBar);
				o.GetComponent<RectTransform> ().anchoredPosition = hpPoses [i];
				if (i == 0) {
					Debug.Log ("----------hponeSp");
					o.GetComponent<Image> ().sprite = hponeSp;
				}
				if (i == boardSize - 1) {
					o.GetComponent<Image> ().sprite = hplastSp;

				}
				hps.Add (o);
			}
			foreach (Block block in blocks) {
				if (block != null) {
					Destroy (block.gameObject);
				}
			}
			blocks.Clear ();
			for (int i = 0; i < boardSize; i++) {
				for (int j = 0; j < boardSize; j++) {
					GameObject o = Instantiate (block, board);
					// Init runs after Add, so GetNewBlockValue sees this cell counted in blocks;
					// its idx + 1 >= blocks.Count check then treats the not-yet-built right
					// neighbour as empty.
					int idx = j + i * boardSize;
					o.transform.localPosition = blockPoses [idx];
					blocks.Add (o.GetComponent<Block> ());
					blocks [idx].Init (idx, GetNewBlockValue (idx));
				}
			}
			 
			SaveGameData ();
		}
		UpdateBestScore ();
		RefreshBestScore ();
		SetTimerClickTrue ();
	}

	/// <summary>
	/// Skipped while the help UI is open, leaving input off until OnDoGameContinue.
	/// </summary>
	void TimerCallCanClick ()
	{
		Debug.Log ("showHelpUI" + showHelpUI);
		if (showHelpUI) {
			return;
		} 

		SetClickEnable ();
		Debug.Log ("testTimerCallCanClick");
	}

	/// <summary>
	/// Picks a random value from 1..boardSize that differs from the existing previous-row, left and
	/// right neighbours, so a new board starts without those equal pairs. For example previous-row
	/// 3 and left 2 leave {1, 4, 5}; if count5 is already 2, the 5 is dropped, leaving {1, 4}. With
	/// the default boardSize of 5, at most three exclusions leave the list non-empty.
	/// </summary>
	int GetNewBlockValue (int idx)
	{
		int val = 0;
		int colidx = idx % boardSize;
		int rowidx = idx / boardSize;
		int upVal = rowidx - 1 < 0 ? 0 : blocks [colidx + boardSize * (rowidx - 1)].blockValue;
		int leftVal = colidx - 1 < 0 ? 0 : blocks [(colidx - 1) + boardSize * (rowidx)].blockValue;
		int rightVal = colidx + 1 >= boardSize || idx + 1 >= blocks.Count ? 0 : blocks [(colidx + 1) + boardSize * (rowidx)].blockValue;
	    List<int> notmatchVal = new List<int> ();
		for (int j = 0; j < boardSize; j++) {
			int tmpCol = j + 1;
			if (tmpCol != upVal && tmpCol != leftVal && tmpCol != rightVal) {
				notmatchVal.Add (tmpCol);
			}
		}
		if (notmatchVal.Count > 0) {
			if (count5 >= 2 && notmatchVal.Contains (5)) {
				notmatchVal.Remove (5);

			}
			val = notmatchVal [UnityEngine.Random.Range (0, notmatchVal.Count)];
			if (val == 5) {
				count5++;
			}
		}
		return val;
	}

	/// <summary>
	/// Enabling input also saves the game, so a save happens each time the board is handed back to
	/// the player.
	/// </summary>
	public void SetClickEnable (bool can = true)
	{
		Debug.Log ("ClickEnable" + can);
		canClick = can;
		if (!canClick) {
			return;
		}
		SaveGameData ();
	}

	public void SetTimerClickTrue ()
	{
		this.Invoke ("TimerCallCanClick", 0.1f);
	}

	/// <summary>
	/// Removes the last life icon; returns false only when none was left.
	/// </summary>
	bool SubHp ()
	{
		bool isgameing = false;
		if (hps.Count > 0) {
			Destroy (hps [hps.Count - 1]);
			hps.RemoveAt (hps.Count - 1);
			isgameing = true;
		} 

		return isgameing;
	}

	/// <summary>
	/// Adds a life icon in the next slot, capped at five; the icon that fills slot boardSize gets
	/// the last-slot sprite.
	/// </summary>
	void AddHp ()
	{
		if (hps.Count >= 5) {
			return;
		}
		GameObject o = Instantiate (hp, hpBar);
		hps.Add (o);
		o.GetComponent<RectTransform> ().anchoredPosition = hpPoses [hps.Count - 1];
		if (hps.Count == boardSize) {
			o.GetComponent<Image> ().sprite = hplastSp;

		}
	}

	/// <summary>
	/// Ignored unless input is enabled and a life remains. The flood-fill target depends on the
	/// active prop: plain taps look for the passed value plus one, the minus-one prop minus one,
	/// the plus-two prop plus two. If no mode matches, the group stays empty and the small-group
	/// branch runs.
	/// </summary>
	public void OnBlockHit (int bidx, int bval)
	{
		if (!canClick || hps.Count < 1) {
			return;
		} 
		clickCount++;
		SetClickEnable (false);
		comboNum = 0;
		int count = boardSize * boardSize;
		bool[] checkedArr = new bool[count];
		for (int k = 0; k < count; k++) {
			checkedArr [k] = false;
		}


		List<Block> blks = new List<Block> ();
		if (PropController.instance.Common ()) {
			CleanBlock (bidx, bidx, bval + 1, checkedArr, blks);
		} else if (PropController.instance.DesPropActive ()) {
			CleanBlock (bidx, bidx, bval - 1, checkedArr, blks);

		} else if (PropController.instance.Inc2PropActive ()) {
			CleanBlock (bidx, bidx, bval + 2, checkedArr, blks);

		}
		// Three or more cells including the tapped one form a merge: menus lock, the tapped block
		// changes value, and after a short squash every other group member is sent to it with
		// DoDel, which OnDoDelBlockEnd counts back.
		if (blks.Count > 2) {
			vipButton.GetComponent<Button> ().interactable = false;
			menuBtn.GetComponent<Button> ().interactable = false;
			blocks [bidx].RenderLayerUp ();
			// A prop applied inside a merge is consumed and also restores one life.
			if (PropController.instance.DesPropActive () && blocks [bidx].blockValue > 1) {
				blocks [bidx].BlockValDown ();
				PropController.instance.CsumDesProp ();
				AddHp ();
			} else if (PropController.instance.Inc2PropActive () && blocks [bidx].blockValue <= bestBlockValue - 2) {
				blocks [bidx].BlockValUp2 ();
				PropController.instance.CsumDesProp ();
				AddHp ();
			} else {
				blocks [bidx].BlockValUp ();
				SoundController.instance.PlayOther (SoundController.Others.hitfirst);
			}
			blocks [bidx].gameObject.transform.DOScale (new Vector3 (0.5f, 0.5f, 1), 0.05f).OnComplete (delegate {
				blocks [bidx].gameObject.transform.DOScale (new Vector3 (1f, 1f, 1), 0.1f);

				// Set before the DoDel calls so the callbacks count down from the number of moving
				// blocks; a group of 4 waits for 3.
				numNeedToMove = blks.Count - 1;
				foreach (Block tmp in blks) {
					if (bidx != tmp.blockIdx) {
						PropController.instance.lockingProp ();
						tmp.DoDel (bidx, OnDoDelBlockEnd);
					}
				}


			});
		} else {
			// A prop that cannot apply to this value is refused without costing a life or changing
			// the block.
			if (PropController.instance.DesPropActive () && blocks [bidx].blockValue <= 1) {
				SetClickEnable ();
				SoundController.instance.PlayOther (SoundController.Others.hitfirst);
				return;
			} else if (PropController.instance.Inc2PropActive () && blocks [bidx].blockValue > bestBlockValue - 2) {
				SetClickEnable ();
				SoundController.instance.PlayOther (SoundController.Others.hitfirst);
				return;
			}
			// Smash removes the tapped block without costing a life; the particle timing drives
			// removal and refill.
			if (PropController.instance.SmashPropActive ()) {
				CancelAnim ();
				PropController.instance.CsumDesProp ();
				PlaySmashParticle (bidx);
			} else {
				Debug.Log ("idssubup:" + bidx + "value:" + blocks [bidx].blockValue);
				blocks [bidx].gameObject.transform.DOScale (new Vector3 (0.7f, 0.7f, 1), 0.1f).OnComplete (delegate {
					blocks [bidx].gameObject.transform.DOScale (new Vector3 (1f, 1f, 1), 0.1f);

					// Prop use on a lone block costs no life; a plain tap takes a life and still
					// raises the block, and losing the last life ends the game.
					if (PropController.instance.DesPropActive () && blocks [bidx].blockValue > 1) {
						blocks [bidx].BlockValDown ();
						PropController.instance.CsumDesProp ();
						SetClickEnable ();
					} else if (PropController.instance.Inc2PropActive () && blocks [bidx].blockValue <= bestBlockValue - 2) {
						blocks [bidx].BlockValUp2 ();
						PropController.instance.CsumDesProp ();
						SetClickEnable ();
					} else if (SubHp ()) {
						blocks [bidx].BlockValUp ();
						if (hps.Count < 1) {
							Debug.Log ("gameOver");
							GameOver ();
						} else {
							SetClickEnable ();
							Debug.Log ("testOnBlockHitsssss");
						}
						SoundController.instance.PlayOther (SoundController.Others.hitfirst);
					} else {
						Debug.Log ("gameOvertoo");
						GameOver ();
						SoundController.instance.PlayOther (SoundController.Others.hitfirst);
					}

				});

			}

		}
	}

	/// <summary>
	/// Stops input and, while fewer than two revival rewards have been used, offers extra power (2
	/// - rewardTimes remaining) to subscribers or when a reward video is loaded; otherwise the
	/// board is settled at once.
	/// </summary>
	public void GameOver ()
	{
		SetClickEnable (false);
		isGameing = false; 
		Debug.Log ("rewardTimes========" + rewardTimes);
		if (rewardTimes < 2) {
			if (BgIAPController.instance.VipSub) {
				GameController.instance.ShowAddPower (2 - rewardTimes);
			} else {
				UnityCallAndroid.instance.UnityRewardVideoIsLoad ();
				if (!UnityCallAndroid.instance.rewardIsLoad) {
					SettleOver ();
				} else {
					GameController.instance.ShowAddPower (2 - rewardTimes);
				}
			}
		} else {
			SettleOver ();
		}

	}

	/// <summary>
	/// Records the top block value, saves, then groups cell indexes by value for the animated
	/// count-up. The score itself is credited at once: each block adds value * 10, so a board whose
	/// values sum to 60 adds 600 before any animation plays.
	/// </summary>
	public void SettleOver ()
	{

		int blockVal = 0;
		foreach (Block block in blocks) {
			if (block.blockValue > blockVal) {
				blockVal = block.blockValue;
			}
		}
		blkMaxValue = blockVal;
		SaveGameData ();
		comboGameOver = 0;
		gameoverIdxCache.Clear ();
		blocks.ForEach (block => {
			if (!gameoverIdxCache.ContainsKey (block.blockValue)) {
				gameoverIdxCache [block.blockValue] = new List<int> ();
			}
			gameoverIdxCache [block.blockValue].Add (block.blockIdx);
		});
		// Rebuilt in ascending key order so DoGameOverAddScores can take ElementAt(0) as the
		// lowest remaining value.
		gameoverIdxCache = gameoverIdxCache.OrderBy (p => p.Key).ToDictionary (p => p.Key, o => o.Value);
		DoGameOverAddScores ();
		SoundController.instance.PlayOther (SoundController.Others.Clearing);

		for (int i = 0; i < blocks.Count; i++) {

			score = score + blocks [i].blockValue * 10;
		}
		SetScore (score);
	}

	/// <summary>
	/// Handles one value group per call: each block shows a floating value * 10 and flips; when the
	/// group's last flip finishes (tmpCount reaching 0) the group is removed and the next lowest is
	/// processed, until none remain and DoGameOverEnd runs.
	/// </summary>
	void DoGameOverAddScores ()
	{
		Debug.Log ("gameoverIdxCache.Count" + gameoverIdxCache.Count);
		if (gameoverIdxCache.Count > 0) {
			List<int> Blks = gameoverIdxCache.ElementAt (0).Value;
			int curVal = gameoverIdxCache.ElementAt (0).Key;
			int tmpCount = Blks.Count;
			comboGameOver++;
			for (int i = 0; i < Blks.Count; i++) {

				GameObject o = Instantiate (flyScore, blocks [Blks [i]].transform.position, blocks [Blks [i]].transform.rotation, board);
				o.GetComponent<FlyScore> ().SetScore (curVal * 10);
				blocks [Blks [i]].RotateBlock (-180, (Transform btrans) => {
					tmpCount--;
					if (tmpCount >= 1) {
						return;
					}

					gameoverIdxCache.Remove (curVal);
					DoGameOverAddScores ();
				});
			}
		} else {
			DoGameOverEnd ();
		}

	}

	/// <summary>
	/// Final step after all groups have flipped: updates records, shows the game-over screens with
	/// the top block's colour, and saves.
	/// </summary>
	void DoGameOverEnd ()
	{
		SoundController.instance.PlayOther (SoundController.Others.game_over);
		UpdateBestScore ();
		RefreshBestScore ();
		GameController.instance.ShowGameOverUI (score);
		gameoverUI.Init (score, ColorUtil.ColorHex2Color32 (blkMaxValue), blkMaxValue, isNewBestScore);	
		SaveGameData ();
	}

	/// <summary>
	/// Depth-first flood fill over left, right, previous row and next row. The start cell (lastidx
	/// == bidx) joins whatever its value; any other cell must equal bval. Cells already visited,
	/// null or of value 0 are skipped. Each joined block's movePath becomes its parent's path plus
	/// its own position, so it holds the route from the start cell to that block.
	/// </summary>
	private void CleanBlock (int bidx, int lastidx, int bval, bool[] bs, List<Block> blks)
	{
		if (bs [bidx] || blocks [bidx] == null || ((blocks [bidx].blockValue != bval && lastidx != bidx) || blocks [bidx].blockValue == 0))
			return;

		blks.Add (blocks [bidx]);

		blocks [bidx].movePath.Clear ();
		if (lastidx != bidx) {
			blocks [bidx].movePath.AddRange (blocks [lastidx].movePath);
		}
		blocks [bidx].movePath.Add (blocks [bidx].transform.position);

		bs [bidx] = true;
		int colidx = bidx % boardSize;
		int rowidx = bidx / boardSize;
		if (colidx - 1 >= 0) {
			CleanBlock (colidx - 1 + rowidx * boardSize, bidx, bval, bs, blks);
		}
		if (colidx + 1 < boardSize) {
			CleanBlock (colidx + 1 + rowidx * boardSize, bidx, bval, bs, blks);
		}
		if (rowidx - 1 >= 0) {
			CleanBlock (colidx + (rowidx - 1) * boardSize, bidx, bval, bs, blks);
		}
		if (rowidx + 1 < boardSize) {
			CleanBlock (colidx + (rowidx + 1) * boardSize, bidx, bval, bs, blks);
		}
	}

	/// <summary>
	/// Each arriving block adds its value * 10 and is destroyed, leaving its cell null. Only the
	/// last arrival continues: the core block rises one value, pulses, plays the burst effect, then
	/// calls TidyBoard. The combo sound and counter therefore advance once per group, not per
	/// block.
	/// </summary>
	public void OnDoDelBlockEnd (int coreidx, int bidx)
	{
		numNeedToMove--;
		SetScore (score + blocks [bidx].blockValue * 10);

		Destroy (blocks [bidx].gameObject);
		blocks [bidx] = null;
		if (numNeedToMove >= 1) {
			return;
		}
		blocks [coreidx].BlockValUp ();
		blocks [coreidx].RenderLayerUp ();
		blocks [coreidx].transform.DOScale (new Vector3 (1.5f, 1.5f, 1), 0.1f).OnComplete (delegate {

			blocks [coreidx].transform.DOScale (new Vector3 (1, 1, 1), 0.05f)
		.OnComplete (delegate {
				var _block = Instantiate (animPfb, blocks [coreidx].transform);
				_block.transform.SetAsFirstSibling ();
				_block.GetComponent<ComboAnim> ().DoExplo (blocks [coreidx].blockColor);
				TidyBoard ();
			});
		});

		PlayClearBlkSnd (comboNum);


		comboNum++;
	}

	/// <summary>
	/// Compacts each column toward row 0, then fills the vacated top cells with new blocks from the
	/// column's spawner. emptyIdxs acts as a queue of empty cells from the bottom: a block above a
	/// gap moves into the lowest one and its old cell joins the queue. For example rows empty, A,
	/// empty, B, C end as A, B, C in rows 0 to 2 with new blocks in rows 3 and 4. numNeedToMove
	/// counts each move so OnTidyEnd knows when all have landed.
	/// </summary>
	private void TidyBoard ()
	{
		List<int> emptyIdxs = new List<int> ();
		numNeedToMove = 0;
		for (int x = 0; x < boardSize; x++) {
			emptyIdxs.Clear ();
			for (int i = 0; i < boardSize; i++) {
				int idx = x + i * boardSize;
				if (blocks [idx] == null) {
					emptyIdxs.Add (idx);
				} else if (emptyIdxs.Count > 0) {
					blocks [idx].movePath.Clear ();
					blocks [idx].movePath.Add (board.transform.TransformPoint (blockPoses [emptyIdxs [0]]));
					blocks [idx].TidyMove (OnTidyEnd);
					// Re-indexed to its new cell before the list swap, so blockIdx matches its
					// slot.
					blocks [idx].Init (emptyIdxs [0], null);
					blocks [emptyIdxs [0]] = blocks [idx];
					blocks [idx] = null;
				    emptyIdxs.RemoveAt (0);
					emptyIdxs.Add (idx);
                   
                    numNeedToMove++;
				}
			}

			for (int i = 0; i < emptyIdxs.Count; i++) {
				GameObject o = Instantiate (block, board);
				int idx = emptyIdxs [i];
				o.transform.localPosition = blockSpawners [x];
				blocks [idx] = o.GetComponent<Block> ();   //值设定
				// Random.Range with ints excludes the maximum: early taps get 1 to 3, later ones
				// 1..boardSize.
				if (clickCount < 10 && comboNum < 15) {
					blocks [idx].Init (idx, UnityEngine.Random.Range (1, 4));
				} else {
					blocks [idx].Init (idx, UnityEngine.Random.Range (1, boardSize + 1));
				}

				blocks [idx].movePath.Clear ();
				blocks [idx].movePath.Add (board.transform.TransformPoint (blockPoses [idx]));
				blocks [idx].TidyMove (OnTidyEnd);
				numNeedToMove++;
			}
		}
	}

	/// <summary>
	/// When the last move lands, AutoCheck looks for groups the refill created.
	/// </summary>
	public void OnTidyEnd (int coreidx, int bidx)
	{
		numNeedToMove--;
		if (numNeedToMove >= 1) {
			return;
		}
		AutoCheck ();
	}

	/// <summary>
	/// Scans cells in index order for a group of three or more equal values; the first found is
	/// merged without a prior value change, so its core rises once in OnDoDelBlockEnd, and it
	/// restores a life while the chain continues through TidyBoard. When none is found the board is
	/// settled: input, props and menus unlock and the stored combo energy goes to the gift box.
	/// </summary>
	public void AutoCheck ()
	{
		
		for (int i = 0; i < blocks.Count; i++) {
			int count = boardSize * boardSize;
			bool[] checkedArr = new bool[count];
			for (int k = 0; k < count; k++) {
				checkedArr [k] = false;
			}
			List<Block> blks = new List<Block> ();
			int idx = blocks [i].blockIdx;
			int val = blocks [i].blockValue;
		    CleanBlock (idx, idx, val, checkedArr, blks);
			if (blks.Count > 2) {

				blocks [idx].RenderLayerUp ();
				numNeedToMove = blks.Count - 1;
				foreach (Block tmp in blks) {
					if (idx != tmp.blockIdx) {
						tmp.DoDel (idx, OnDoDelBlockEnd);
					}
				}
				AddHp ();
				return;
			}
		}
		SetClickEnable ();

		PropController.instance.UnlockProp ();
		vipButton.GetComponent<Button> ().interactable = true;
		menuBtn.GetComponent<Button> ().interactable = true;
		GifBoxEnergy.instance.AddProgress (treBoxCombo);
		treBoxCombo = 0;
		GifBoxEnergy.instance.ShowTreBox ();
	}

	/// <summary>
	/// idx is the merge number within the chain, starting at 0. Milestones fall at idx 4, 9, 14, 19
	/// and so on, the 5th, 10th, 15th and 20th merge; tmpidx = (idx - 4) / 5 picks the tier, capped
	/// by the combo clip count, so idx 9 gives tier 1, counts a 10-combo and sets 8 energy. Other
	/// merges add one gift-box energy.
	/// </summary>
	void PlayClearBlkSnd (int idx)
	{
		int tmpCom = 0;
		if (idx >= 4) {
			int tmpidx = (idx - 4) / 5;
			if ((idx - 4) % 5 == 0) {
				if (tmpidx > SoundController.instance.comboClips.Length - 1) {
					tmpidx = SoundController.instance.comboClips.Length - 1;
				}
				switch (tmpidx) {
				case 0:
					curCombo5++;
					treBoxCombo = 4;
					if (curCombo5 > historyCombo5) {
						historyCombo5 = curCombo5;
					}
					break;
				case 1:
					curCombo10++;
					treBoxCombo = 8;
					if (curCombo10 > historyCombo10) {
						historyCombo10 = curCombo10;
					}
					break;
				case 2:
					curCombo15++;
					treBoxCombo = 15;
					if (curCombo15 > historyCombo15) {
						historyCombo15 = curCombo15;
					}
					break;
				default:
					curCombo20++;
					treBoxCombo = 30;
					if (curCombo20 > historyCombo20) {
						historyCombo20 = curCombo20;
					}
					break;
				}
				UpdateRecordList ();
                
				SoundController.instance.PlayCombo (tmpidx);
				comboAnim [tmpidx].gameObject.SetActive (true);
				comboAnim [tmpidx].gameObject.transform.localScale = new Vector3 (0, 0, 1);
				comboAnim [tmpidx].gameObject.transform.DOScale (new Vector3 (1, 1, 1), 0.3f).SetEase (Ease.OutBack).OnComplete (delegate {
					comboAnim [tmpidx].DOFade (0, 0.3f).SetDelay (0.3f).OnComplete (delegate {
						comboAnim [tmpidx].gameObject.SetActive (false);
						comboAnim [tmpidx].color = new Color (comboAnim [tmpidx].color.r, comboAnim [tmpidx].color.g, comboAnim [tmpidx].color.b, 1);
					});

				});
                
				comboPS.Play ();
			} else {
				GifBoxEnergy.instance.AddProgress (1);

			}
		} else {
			GifBoxEnergy.instance.AddProgress (1);

		}
		// The hit sound cycles through the available clips by merge number.
		idx = idx % SoundController.instance.hitClips.Length;
		SoundController.instance.PlayHit (idx);
	}

	/// <summary>
	/// Formats with a comma before each group of three digits counted from the right, never before
	/// the first digit: 1234567 becomes 1,234,567 and 123 stays 123. The background grows 80 units
	/// per digit plus 50, so 7 digits give 610.
	/// </summary>
	void SetScore (int s)
	{
		score = s;
		int tmp = s.ToString ().Length;
		StringBuilder str = new StringBuilder (s.ToString ());
		StringBuilder str2 = new StringBuilder ();
		for (int i = str.Length - 1; i >= 0; i--) {
			str2.Insert (0, str [i]);
			if ((str.Length - 1 - i) % 3 == 2 && i != 0)
				str2.Insert (0, ',');
		}
		scoreText.text = str2.ToString ();
		scoreBg.GetComponent<RectTransform> ().sizeDelta = new Vector2 (tmp * 80 + 50, scoreBg.GetComponent<RectTransform> ().sizeDelta.y);
	}

	public void PlayBtnUpSnd ()
	{
		SoundController.instance.PlayOther (SoundController.Others.sndBtnUp);
	}

	/// <summary>
	/// Resets records to defaults, then, if the save file exists and loads, overrides them from the
	/// file's keys. The board is rebuilt from BlksData_0 onward and the life icons from hpnum; a
	/// saved game in progress shows the game UI, otherwise the GameOver offer flow is repeated with
	/// input off. Without a file only the defaults are set.
	/// </summary>
	public void LoadGameData ()
	{
		String path = Application.persistentDataPath + "/" + nameOfSaveData + ".uml";
		Debug.Log ("datapath:" + path);
		bestScore = 0;
		bestBlockValue = 5;
		historyCombo5 = 0;
		historyCombo10 = 0;
		historyCombo15 = 0;
		historyCombo20 = 0;
		historyPureScore = 0;
		historyPureBlock = 0;
		curCombo5 = 0;
		curCombo10 = 0;
		curCombo15 = 0;
		curCombo20 = 0;
		score = 0;
		blkMaxValue = 0;
		int hpnum = 1;
		isGameing = false;
		bool sndEnable = true;

		if (File.Exists (path)) {
			SaveData data = SaveData.Load (path);
			if (data == null) {
				return;
			}
			data.TryGetValue ("bestScore", out bestScore);
			data.TryGetValue ("bestBlockValue", out bestBlockValue);
			data.TryGetValue ("historyCombo5", out historyCombo5);
			data.TryGetValue ("historyCombo10", out historyCombo10);
			data.TryGetValue ("historyCombo15", out historyCombo15);
			data.TryGetValue ("historyCombo20", out historyCombo20);
			data.TryGetValue ("historyPureScore", out historyPureScore);
			data.TryGetValue ("historyPureBlock", out historyPureBlock);
			data.TryGetValue ("curCombo5", out curCombo5);
			data.TryGetValue ("curCombo10", out curCombo10);
			data.TryGetValue ("curCombo15", out curCombo15);
			data.TryGetValue ("curCombo20", out curCombo20);
			data.TryGetValue ("score", out score);
			data.TryGetValue ("blkMaxValue", out blkMaxValue);
			data.TryGetValue ("hpnum", out hpnum);
			data.TryGetValue ("isNewBestScore", out isNewBestScore);
			data.TryGetValue ("isGameing", out isGameing);
			data.TryGetValue ("rewardTimes", out rewardTimes);
			data.TryGetValue ("desProp", out PropController.instance.desPropVal);
			data.TryGetValue ("Add2Prop", out PropController.instance.Add2PropVal);
			data.TryGetValue ("SmashProp", out PropController.instance.SmashPropVal);
			data.TryGetValue ("clickCount", out clickCount);
			GifBoxEnergy.instance.SetProgress (data.GetValue<int> ("energyNum"));
			PropController.instance.updateProp ();
			foreach (Block block in blocks) {
				if (block != null) {
					Destroy (block.gameObject);
				}
			}
			blocks.Clear ();
			for (int i = 0; i < boardSize * boardSize; i++) {
				int value = 0;
				data.TryGetValue ("BlksData_" + i.ToString (), out value);
				GameObject o = Instantiate (block, board);
				o.transform.localPosition = blockPoses [i];
				blocks.Add (o.GetComponent<Block> ());
				blocks [i].Init (i, value);
			}
			SetScore (score);
			foreach (var o in hps) {
				if (o != null) {
					Destroy (o);
				}
			}
			hps.Clear ();
			for (int i = 0; i < hpnum; i++) {
				GameObject o = Instantiate (hp, hpBar);
				o.GetComponent<RectTransform> ().anchoredPosition = hpPoses [i];

				if (i == 0) {
					o.GetComponent<Image> ().sprite = hponeSp;
				}
				if (i == boardSize - 1) {
					o.GetComponent<Image> ().sprite = hplastSp;

				}
				hps.Add (o);
			}
			if (isGameing) {
				GameController.instance.ShowGameUI (true);
			} else {
				gameoverUI.Init (score, ColorUtil.ColorHex2Color32 (blkMaxValue), blkMaxValue, isNewBestScore);
				if (rewardTimes < 2) {
					if (BgIAPController.instance.VipSub) {
						GameController.instance.ShowAddPower (2 - rewardTimes);
					} else {
						UnityCallAndroid.instance.UnityRewardVideoIsLoad ();
						if (!UnityCallAndroid.instance.rewardIsLoad) {
							GameController.instance.ShowGameOverUI (score);
						} else {
							GameController.instance.ShowAddPower (2 - rewardTimes);
						}
					}
				} else {
					GameController.instance.ShowGameOverUI (score);
				}
				SetClickEnable (false);
			}

			data.TryGetValue ("sndEnable", out sndEnable);
			GameController.instance.SetSndEnable (sndEnable);
		}


	}

	/// <summary>
	/// Writes the fields under fixed keys plus one BlksData_ entry per block to the file named by
	/// nameOfSaveData. If any cell is null, as during a merge or refill, the method returns before
	/// Save and the file keeps its previous contents.
	/// </summary>
	public void SaveGameData (int bgCount = 0)
	{
		SaveData data = new SaveData ();
		data ["bestScore"] = bestScore;
		data ["bestBlockValue"] = bestBlockValue;
		data ["historyCombo5"] = historyCombo5;
		data ["historyCombo10"] = historyCombo10;
		data ["historyCombo15"] = historyCombo15;
		data ["historyCombo20"] = historyCombo20;
		data ["historyPureScore"] = historyPureScore;
		data ["historyPureBlock"] = historyPureBlock;
		data ["curCombo5"] = curCombo5;
		data ["curCombo10"] = curCombo10;
		data ["curCombo15"] = curCombo15;
		data ["curCombo20"] = curCombo20;
		data ["score"] = score;
		data ["blkMaxValue"] = blkMaxValue;
		data ["hpnum"] = hps.Count;
		data ["isNewBestScore"] = isNewBestScore;
		data ["isGameing"] = isGameing;
		data ["sndEnable"] = GameController.isSoundPlay;
		data ["bgCount"] = bgCount;
		data ["rewardTimes"] = rewardTimes;
		data ["desProp"] = PropController.instance.desPropVal;
		data ["Add2Prop"] = PropController.instance.Add2PropVal;
		data ["SmashProp"] = PropController.instance.SmashPropVal;
		data ["clickCount"] = clickCount;
		data ["energyNum"] = GifBoxEnergy.instance.energyNum;
		foreach (Block block in blocks) {
			if (block == null) {
				return;
			}
			data ["BlksData_" + block.blockIdx.ToString ()] = block.blockValue;
		}

		data.Save (Application.persistentDataPath + "/" + nameOfSaveData + ".uml");
	}

	/// <summary>
	/// Shows historyPureScore and historyPureBlock; the background is 260 wide plus 30 per score
	/// digit.
	/// </summary>
	void RefreshBestScore ()
	{
		
		bestScoreText.text = historyPureScore.ToString ();
		bestScoreBlk.color = ColorUtil.ColorHex2Color32 (historyPureBlock);
		bestScoreBlkVal.text = historyPureBlock.ToString ();
		bestScoreBg.GetComponent<RectTransform> ().sizeDelta = new Vector2 (260 + historyPureScore.ToString ().Length * 30, bestScoreBg.GetComponent<RectTransform> ().sizeDelta.y);
	}

	/// <summary>
	/// Finds the largest block value and lifts the historic score and block records. bestScore is
	/// tracked separately and also sets isNewBestScore, which ReNew clears for a new game;
	/// bestScore is submitted through UnityCallAndroid.
	/// </summary>
	void UpdateBestScore ()
	{
		int val = 0;
		blocks.ForEach (item => {
			if (item.blockValue <= val) {
				return;
			}
			val = item.blockValue;
		});
		if (score > historyPureScore) {
			historyPureScore = score;
		}
		if (val > historyPureBlock) {
			historyPureBlock = val;
		}

		if (score > bestScore) {
			bestScore = score;
			bestScoreText.text = bestScore.ToString ();
			isNewBestScore = true;
		}

		UpdateRecordList ();
		UnityCallAndroid.instance.SubmitScore (bestScore);
	}

	void UpdateRecordList ()
	{
		ComboTxt5.text = historyCombo5.ToString ();
		ComboTxt10.text = historyCombo10.ToString ();
		ComboTxt15.text = historyCombo15.ToString ();
		ComboTxt20.text = historyCombo20.ToString ();
		bestScoreTxt.text = historyPureScore.ToString ();
		bestScoreBlkTxt.text = historyPureBlock.ToString ();
	}

	/// <summary>
	/// Plays the button sound and closes the dialogs 0.1 s later.
	/// </summary>
	public void OnGameContinue ()
	{
		
		SoundController.instance.PlayOther (SoundController.Others.sndBtnUp);
		
		this.Invoke ("OnDoGameContinue", 0.1f);
	}

	/// <summary>
	/// Clears showHelpUI so later timed enables are no longer skipped.
	/// </summary>
	void OnDoGameContinue ()
	{
		GameController.instance.ContinueDlg.SetActive (false);
		pauseUI.SetActive (false);
		showHelpUI = false;
		SetClickEnable ();
	}

	public void OnHomeUI ()
	{
		
		GameController.instance.showHomeUI ();
		SaveGameData ();
	}

	public bool GetCanClick ()
	{
		return canClick;
	}

	/// <summary>
	/// Marks each block the chosen prop could act on: minus-one on values above 1, plus-two on
	/// values 1 to bestBlockValue - 2, smash on any non-zero value. Input is enabled so the next
	/// tap applies the prop.
	/// </summary>
	public void StartPropAnim (PropController.PropMode curmode)
	{
		pfbs = new List<GameObject> ();
		UnityCallAndroid.instance.RequestAdmob ();
		UnityCallAndroid.instance.AnalyticsEvent ("interstitial", "classic_prop", "ad_event");
		SetClickEnable ();
		for (int i = 0; i < blocks.Count; i++) { 
			if (curmode == PropController.PropMode.Dec1Mode && blocks [i].blockValue > 1) {
				MakeProps (i, blocks [i].Dec1Prop);

			} else if (curmode == PropController.PropMode.Add2Mode && (blocks [i].blockValue > 0
				                                                      && blocks [i].blockValue <= bestBlockValue - 2)) {
				MakeProps (i, blocks [i].Add2Prop);

			} else if (curmode == PropController.PropMode.SmashMode && (blocks [i].blockValue > 0)) {
				MakeProps (i, blocks [i].SmashProp);
			}
		}
	}

	/// <summary>
	/// Puts a glow behind the block, fading to 0.6 alpha over 0.5 s, and starts an endless wobble
	/// between -3 and 3 degrees, 0.1 s per swing, with a random start delay up to 0.1 s so blocks
	/// move out of step. The sequence is kept in the block's s field and the glow in pfbs so
	/// CancelAnim can undo both.
	/// </summary>
	public void MakeProps (int blk, Sprite propSp)
	{
		GameObject deleteGlow = Instantiate (glowPfbs, transform);
		pfbs.Add (deleteGlow);
		deleteGlow.transform.position = blocks [blk].transform.position;
		deleteGlow.transform.SetAsFirstSibling ();
		deleteGlow.GetComponent<Image> ().DOFade (0.6f, 0.5f);
	    float time = 0.1f;
	     
		Sequence s = DOTween.Sequence ();
		s.Insert (0, blocks [blk].transform.DORotate (new Vector3 (0, 0, -3), time));
		s.Insert (time, blocks [blk].transform.DORotate (new Vector3 (0, 0, 3), time));
		blocks [blk].s = s;
		s.SetLoops (-1);
		UnityEngine.Random.Range (0f, 0.1f);
		s.SetDelay (UnityEngine.Random.Range (0f, 0.1f));
		s.Play ();
		blocks [blk].prop.gameObject.SetActive (true);
		blocks [blk].prop.sprite = propSp;
	}

	/// <summary>
	/// Acts only if MakeProps created glows; then stops each block's wobble, straightens it, hides
	/// its prop icon, and destroys the glows.
	/// </summary>
	public void CancelAnim ()
	{
		if (pfbs == null || pfbs.Count == 0) {
			return;
		}
		for (int i = 0; i < blocks.Count; i++) {
			blocks [i].prop.gameObject.SetActive (false);
			blocks [i].s.Kill ();
			blocks [i].transform.localRotation = Quaternion.Euler (0, 0, 0);
			blocks [i].prop.gameObject.SetActive (false);
		}
		for (int j = 0; j < pfbs.Count; j++) {
			// Unity's null check also passes over glows destroyed by an earlier call, since pfbs
			// keeps its entries.
			if (pfbs [j] != null) {


				Destroy (pfbs [j]);
			}
		}
	}

	/// <summary>
	/// Grants one life after game over in slot 0, closes the offer, resumes the game and saves.
	/// </summary>
	public void addPower ()
	{
		GameObject o = Instantiate (hp, hpBar);
		o.GetComponent<RectTransform> ().anchoredPosition = hpPoses [0];
		o.GetComponent<Image> ().sprite = hponeSp;
		hps.Add (o);
		GameController.instance.HideAddPowerView ();
		SetTimerClickTrue ();
		isGameing = true;
		SaveGameData ();
	}

	/// <summary>
	/// Shrinks the main panels and grows them back to full size together over 0.5 s with an
	/// overshoot ease, then re-enables the menu buttons.
	/// </summary>
	public void DoStartAnim ()
	{
		gameContol.transform.localScale = new Vector3 (0.3f, 0.3f, 0.3f);
		tableBg.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
		scale [0].transform.localScale = new Vector3 (0.3f, 0.3f, 0.3f);
		scale [1].transform.localScale = new Vector3 (0.3f, 0.3f, 0.3f);
		scale [2].transform.localScale = new Vector3 (0.3f, 0.3f, 0.3f);
		Sequence s = DOTween.Sequence ();
		s.Insert (0, gameContol.transform.DOScale (1, 0.5f).SetEase (Ease.OutBack));
		s.Insert (0, tableBg.transform.DOScale (1, 0.5f).SetEase (Ease.OutBack));

		s.Insert (0, scale [0].transform.DOScale (1, 0.5f).SetEase (Ease.OutBack));
		s.Insert (0, scale [1].transform.DOScale (1, 0.5f).SetEase (Ease.OutBack));
		s.Insert (0, scale [2].transform.DOScale (1, 0.5f).SetEase (Ease.OutBack));
		s.OnComplete (delegate {
		});
		s.Play ();
		vipButton.GetComponent<Button> ().interactable = true;
		menuBtn.GetComponent<Button> ().interactable = true;
	}

	/// <summary>
	/// Loads saved state, then reads the file again to offer a continue dialog when an unfinished
	/// game with a non-zero score was saved, and removes floating score labels left on the board.
	/// With no save file the first-run game UI and help screen appear.
	/// </summary>
	void InitState ()
	{
		string path = Application.persistentDataPath + "/" + nameOfSaveData + ".uml";
		LoadGameData ();
		RefreshBestScore ();

		if (File.Exists (path)) {
			SaveData data = SaveData.Load (path);
			if (data == null) {
				return;
			}
			data.TryGetValue ("score", out score);
			data.TryGetValue ("isGameing", out isGameing);

			if (score != 0 && isGameing) {
				GameController.instance.ShowContiDlg ();
			}

			FlyScore[] flyScores = board.GetComponentsInChildren<FlyScore> ();
			if (flyScores != null) {
				foreach (var o in flyScores) {
					UnityEngine.Object.Destroy (o.gameObject);
				}
			}
		} else {
			GameController.instance.ShowGameUIFirst ();
			GameController.instance.ShowSingleHelpUI ();
		}

	}

	public void AddScore (int addscore)
	{
		score = score + addscore;
		SetScore (score);
	}

	/// <summary>
	/// Plays the smash effect at the block's world position, nudged down by a sixth of a block
	/// width scaled by 1/100 and placed at z 89, tinted with the block colour. Timed calls then
	/// remove the block at 0.42 s, refill the board at 0.72 s (TidyBoard then AutoCheck, which
	/// re-enables input) and destroy the effect at 1 s.
	/// </summary>
	public void PlaySmashParticle (int bidx)
	{
		sp = Instantiate (smashP);
		Vector3 suiPos = board.transform.TransformPoint (blockPoses [bidx]);
		sp.transform.position = new Vector3 (suiPos.x, suiPos.y - blockWidth / 6 / 100, 89);
		sp.transform.Find ("suikuai").GetComponent<ParticleSystem> ().startColor = blocks [bidx].blockColor;
		sp.GetComponent<ParticleSystem> ().Play ();
		this.bidx = bidx;
		this.Invoke ("DestroyBlock", 0.42f);
		this.Invoke ("DesBlkTidy", 0.72f);
		this.Invoke ("DestroySp", 1f);
	}

	/// <summary>
	/// Leaves the cell null for the TidyBoard call that follows.
	/// </summary>
	public void DestroyBlock ()
	{
		Destroy (blocks [bidx].gameObject);
		blocks [bidx] = null;
		SoundController.instance.PlayProp (SoundController.Prop.smash);
	}

	void DestroySp ()
	{
		Destroy (sp);
	}

	public void DesBlkTidy ()
	{
		TidyBoard ();
	}
}
