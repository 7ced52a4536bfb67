/*
 * Runs the note-tapping round. It turns a song's verses into a stack of pooled note objects on
 * four lanes, reacts to touches, and ends the round when a tap misses or a note reaches the bottom
 * edge untouched. StartGenerate loads the song, resets the counters and spawns ten notes. Each
 * MoveUpNode call returns one note to the pool and spawns the next through InitNodeInGame. Notes
 * move between listNodesBuffer and listNodesInWork. After the last verse the song wraps into
 * arcade mode, where camera speed keeps rising. InitSizeGame runs in Start and must fill the lane
 * positions before any note is placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayMap : MonoBehaviour
{
    [HideInInspector]
    public bool isPlayGame;
    [HideInInspector]
    public bool isGenerateSong;
    [HideInInspector]
    public bool isArcadaMode;

    /// <summary>
    /// Index of the next note within the current verse; last_pos_in_vert is the current verse key
    /// in listSongNotes. StartGenerate resets both.
    /// </summary>
    private int last_pos_in_song = 0;
    private int last_pos_in_vert = 0;

    /// <summary>
    /// Last note tapped, so that repeated taps on the same note are ignored; StartGenerate clears
    /// it.
    /// </summary>
    private NodeData select_nodeData;

    /// <summary>
    /// A third of the song's total note count, set in StartGenerate; curent_iterator_for_stars
    /// counts the spawns since the last star.
    /// </summary>
    private int step_to_stars=0;
    private int curent_iterator_for_stars = 0;

    /// <summary>
    /// Grows by 0.02 per note spawned in arcade mode and is added to the verse speed.
    /// </summary>
    private float arcade_accelerator = 0;

    /// <summary>
    /// Counts game overs; every second one triggers C_ManagerDradetec.f_InterShow.
    /// </summary>
    public int ads_iteraor = 0;

    /// <summary>
    /// Length of the current run of consecutive "M_0.5" notes, used to place them in pairs on one
    /// row.
    /// </summary>
    private int count_m_code = 0;

    public List<Sprite> listPokemonsSprites = new List<Sprite>();

	/// <summary>
	/// Idle pooled note objects; listNodesInWork holds active notes in spawn order, with index 0
	/// the oldest.
	/// </summary>
	public List<NodeData> listNodesBuffer=new List<NodeData>();
	public List<NodeData> listNodesInWork=new List<NodeData>();
	/// <summary>
	/// World x of the four lane centres, in lane order 0 to 3.
	/// </summary>
	[HideInInspector]
	public List<float> listWayPositions = new List<float>();

	[HideInInspector]
	public float size_scale_node = 1f;
    [HideInInspector]
    public string baseBeats = "0.5";

	/// <summary>
	/// Verses keyed 0, 1, 2 ... as built by SongController.GetSong.
	/// </summary>
	private Dictionary<int,VerseOf> listSongNotes=new Dictionary<int,VerseOf>();

	private void Awake()
	{
	}

    // Use this for initialization
    void Start ()
    {
        InitSizeGame();
    }

	// Update is called once per frame
	void Update ()
	{
        // Input and miss checks stay off until StartGenerate sets this; GameOver clears it, which
        // freezes the round.
        if (!isGenerateSong)
            return;

        // Only touches that began this frame count. Each is tested against layer 8 (mask 1 << 8)
        // by a zero-length ray, which amounts to a point test at the touch position.
        if (Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            for (int i = 0; i < touches.Length; i++)
            {
                Touch touch = touches[i];
                if (Input.GetTouch(i).phase != TouchPhase.Began)
                    continue;
                Vector3 tmp_vec = Camera.main.ScreenToWorldPoint(touch.position);
                int layerMask = 1 << 8;
                RaycastHit2D hit = Physics2D.Raycast(new Vector2(tmp_vec.x, tmp_vec.y), Vector2.zero, 0f, layerMask);
                // A touch on empty space ends processing for the frame with no penalty.
                if (hit.collider == null)
                    return;
                if (hit.collider.CompareTag("Note"))
                {
                    NodeData nd = hit.collider.GetComponent<NodeData>();
                    // A hit object tagged "Note" selects that note once; any other layer-8 object
                    // counts as a miss and ends the game.
                    if (nd != null && (select_nodeData != nd))
                    {
                        select_nodeData = nd;
                        select_nodeData.MouseClick();
                    }
                }
                else
                {
                    Instantiate(Core.GetInstance().effect_finger_miss, tmp_vec, Quaternion.identity);
                    GameOver();
                }
            }
        }

        // A ray runs right from the screen's bottom-left corner across 100 units of layer 8. Any
        // note on that line whose isUse flag is still false counts as missed.
        if (isPlayGame)
        {
            Vector3 tmp_vec = Camera.main.ScreenToWorldPoint(Vector2.zero);
            int layerMask = 1 << 8;
            RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(tmp_vec.x, tmp_vec.y), Vector2.right, 100, layerMask);
            if (hits.Length == 0)
                return;
            foreach (RaycastHit2D hit in hits)
            {
                NodeData nd = hit.collider.GetComponent<NodeData>();
                if (nd != null && !nd.isUse)
                {
                    Instantiate(Core.GetInstance().effect_note_miss, new Vector2(nd.tr.position.x, tmp_vec.y), Quaternion.identity);
                    GameOver();
                    return;
                }
            }
        }

	}

    public void GameOver()
    {
        SoundController.GetInstance().PlaySingle(SoundController.SingleType.GAMEOVER);
        Core.GetInstance().endless.SetActive(false);
        Core.GetInstance().mc_MoveCamera.Stop();
		isGenerateSong = false;
        // Invoke finds the target by name, so renaming WaitToGameOver would silently stop the
        // game-over panel from appearing.
        Invoke("WaitToGameOver", 2);

    }

    void WaitToGameOver()
    {
        Core.GetInstance().mc_GameOver_GUI.gameObject.SetActive(true);
        Core.GetInstance().mc_GameOver_GUI.InitGameOver();
        Invoke("IntersistentShowAtWait", 0.6f);
    }

    public void IntersistentShowAtWait()
    {
        ads_iteraor++;
        // First game over leaves the counter at 1 and does nothing; the second raises it to 2,
        // resets it and shows the interstitial.
        if (ads_iteraor > 1)
        {
            ads_iteraor = 0;
            C_ManagerDradetec.f_InterShow();
        }
    }
   
	public void Restart()
	{
        // ClearMap runs first so every active note is back in the pool before ten new ones are
        // taken.
        ClearMap();
		StartGenerate();
	}

	public void ClearMap()
	{
        Core.GetInstance().mc_MoveCamera.ReposCamera();
        // DestroyNode removes the note from listNodesInWork, so this loop ends once every note has
        // been returned.
        while (listNodesInWork.Count > 0)
            DestroyNode(listNodesInWork[0]);
	}

    void InitSizeGame()
    {
        // The screen is split into four equal lanes. For a width of 1080, a lane is 270 pixels and
        // the centres sit at 135, 405, 675 and 945 (half_way_width × 1, 3, 5, 7).
        float way_width = Screen.width / 4f;
        float half_way_width = way_width / 2f;
        Vector3 v = Camera.main.ScreenToWorldPoint(new Vector3(way_width, 0, 0));

        Vector3 v2 = Camera.main.ScreenToWorldPoint(Vector3.zero);
        // w is the world width of one lane × 100 / 1.465, so the note scale works out to about
        // 0.75 of a lane's world width.
        float w = ((v.x - v2.x) * 100)/ 1.465f;
        size_scale_node = (1.1f * w)/ 100;

        Vector3 v3 = Camera.main.ScreenToWorldPoint(new Vector3(half_way_width, 0, 0));
        listWayPositions.Add(v3.x);
        Vector3 v4 = Camera.main.ScreenToWorldPoint(new Vector3(half_way_width*3, 0, 0));
        listWayPositions.Add(v4.x);
        Vector3 v5 = Camera.main.ScreenToWorldPoint(new Vector3(half_way_width*5, 0, 0));
        listWayPositions.Add(v5.x);
        Vector3 v6 = Camera.main.ScreenToWorldPoint(new Vector3(half_way_width*7, 0, 0));
        listWayPositions.Add(v6.x);

        // Elements 0 and 2 of both border lists go to the first lane boundary and its mirror about
        // world x = 0. All borders are then hidden until StartGenerate. The loop indexes
        // listBgs_borders_2 by the count of listBgs_borders_1.
        Transform tmp_tr = Core.GetInstance().mc_MoveCamera.listBgs_borders_1[0];
        tmp_tr.position = new Vector3(v.x,tmp_tr.position.y, tmp_tr.position.z);
        tmp_tr = Core.GetInstance().mc_MoveCamera.listBgs_borders_1[2];
        tmp_tr.position = new Vector3(-v.x, tmp_tr.position.y, tmp_tr.position.z);


        tmp_tr = Core.GetInstance().mc_MoveCamera.listBgs_borders_2[0];
        tmp_tr.position = new Vector3(v.x, tmp_tr.position.y, tmp_tr.position.z);
        tmp_tr = Core.GetInstance().mc_MoveCamera.listBgs_borders_2[2];
        tmp_tr.position = new Vector3(-v.x, tmp_tr.position.y, tmp_tr.position.z);

        for (int i=0;i< Core.GetInstance().mc_MoveCamera.listBgs_borders_1.Count;i++)
        {
            Core.GetInstance().mc_MoveCamera.listBgs_borders_1[i].gameObject.SetActive(false);
            Core.GetInstance().mc_MoveCamera.listBgs_borders_2[i].gameObject.SetActive(false);
        }
    }

    public void StartGenerate()
    {
        last_pos_in_song = 0;
        last_pos_in_vert = 0;

        select_nodeData = null;
         isGenerateSong = true;
        isArcadaMode = false;
        arcade_accelerator = 0;
        Core.GetInstance().endless.SetActive(false);
        listSongNotes = SongController.GetSong(Core.GetInstance().current_song_id);
        int tmp_count = 0;
        foreach (KeyValuePair<int, VerseOf> song_notes in listSongNotes)
            tmp_count += song_notes.Value.listFirstHand.Count;
        // For a song with 90 notes, step_to_stars is 30, and the first star comes after 35 spawns
        // (step_to_stars + 5).
        step_to_stars = tmp_count / 3;
        curent_iterator_for_stars = 0;

        // Verse 0 must exist; its speed is set here because GetSong leaves the camera at the last
        // verse's speed.
        Core.GetInstance().mc_MoveCamera.SetSpeedBeats(listSongNotes[last_pos_in_vert].speed);
        Core.GetInstance().mc_Stars_GUI.RestartStars();

        for (int i = 0; i < 10; i++)
			InitNodeInGame();

        for (int i = 0; i < Core.GetInstance().mc_MoveCamera.listBgs_borders_1.Count; i++)
        {
            Core.GetInstance().mc_MoveCamera.listBgs_borders_1[i].gameObject.SetActive(true);
            Core.GetInstance().mc_MoveCamera.listBgs_borders_2[i].gameObject.SetActive(true);
        }
    }

	public void MoveUpNode(NodeData _nd=null)
	{
        // With no argument the oldest note is recycled. One note is always spawned in its place,
        // so the active count stays the same except on the call that wraps the song.
        if (_nd == null)
            DestroyNode(listNodesInWork[0]);
        else
            DestroyNode(_nd);

        InitNodeInGame();
	}

    void EndlessDisable()
    {
        Core.GetInstance().endless.SetActive(false);
    }
    /// <summary>
    /// Shows the endless banner for one second.
    /// </summary>
    void EndlessEnable()
    {
        Core.GetInstance().endless.SetActive(true);
        Invoke("EndlessDisable", 1);
    }

	void InitNodeInGame()
	{
        // Once the current verse's notes are used up, moves on to the first note of the next
        // verse.
        if(last_pos_in_vert<listSongNotes.Count)
        if (listSongNotes[last_pos_in_vert].listFirstHand.Count == last_pos_in_song)
        {
            last_pos_in_song = 0;
            last_pos_in_vert++;
        }
        // Past the last verse the song wraps to verse 0 and switches to arcade mode. The banner
        // appears after 4 seconds, and nothing is spawned on this call.
        if (last_pos_in_vert == listSongNotes.Count)
        {
            last_pos_in_vert = 0;
            last_pos_in_song = 0;
            isArcadaMode = true;
            Invoke("EndlessEnable", 4);
            return;
        }
        baseBeats = listSongNotes[last_pos_in_vert].baseBeats;

        // The pool key is the note code plus the verse's baseBeats; for example, code "M" with
        // "0.5" looks up "M_0.5".
        NodeData nd = InstanceNode(listSongNotes[last_pos_in_vert].listFirstHand[last_pos_in_song].cod + "_"+ baseBeats);
        if (nd.cod_id == "M_0.5"||nd.cod_id == "L_0.5"|| nd.cod_id == "M_0.25")
        {
            nd.spr.sprite = listPokemonsSprites[Random.Range(0, listPokemonsSprites.Count)];
        }


        float pos_y = -1;
        int way = 0;
        int exclude_way = 0;
        // InstanceNode has already appended the new note, so Count-2 is the previous note. The new
        // note stacks on that note's top point and avoids its lane; the first note stays at y =
        // -1.
        if (listNodesInWork.Count > 1)
        {
            NodeData tmp_nd = listNodesInWork[listNodesInWork.Count-2];
            pos_y = tmp_nd.top_point.position.y;
            way = tmp_nd.way;
            exclude_way = tmp_nd.way;
            if (nd.cod_id == "M_0.5") count_m_code++;
            if (nd.cod_id != "M_0.5") count_m_code = 0;
            // In a run of "M_0.5" notes, the second note shares the previous note's row and the
            // third starts a new row with the counter set to 1. So M, M, M, M gives two rows of
            // two. The second note of a pair also avoids the lane of the note before the pair.
            if (tmp_nd.cod_id == "M_0.5" && nd.cod_id == "M_0.5")
            {
                if (count_m_code != 3)
                {
                     pos_y =tmp_nd.tr.position.y;
                }
                else
                {
                    count_m_code = 1;
                }

                if (listNodesInWork.Count > 2)
                {
                    NodeData tmp_nd2 = listNodesInWork[listNodesInWork.Count - 3];
                    exclude_way = tmp_nd2.way;
                }
            }
            // The first note after a pair also avoids the lane of the note two back, so it does
            // not repeat either lane of the pair.
            if (listNodesInWork.Count > 2 && tmp_nd.cod_id == "M_0.5" && nd.cod_id!= "M_0.5")
            {
                    NodeData tmp_nd2 = listNodesInWork[listNodesInWork.Count - 3];
                    exclude_way = tmp_nd2.way;
            }
        }




        int tmp = GetRandomWay(way,exclude_way);
        nd.way = tmp;
        nd.tr.position = new Vector3(listWayPositions[tmp] , pos_y, nd.tr.position.z);
		// The verse note is attached before InitHandPoints is called, and the song position then
		// advances.
		nd.mc_Note= listSongNotes[last_pos_in_vert].listFirstHand[last_pos_in_song];
		nd.InitHandPoints();
		last_pos_in_song++;


        curent_iterator_for_stars++;
        // In normal mode a star is awarded after step_to_stars + 5 spawns. In arcade mode every
        // spawn awards one until three stars are held.
        if ((curent_iterator_for_stars >= step_to_stars+5&&!isArcadaMode)|| (isArcadaMode && Core.GetInstance().mc_Stars_GUI.GetCurrentStars() < 3))
        {
            curent_iterator_for_stars = 0;
            Core.GetInstance().mc_Stars_GUI.StarsInit();
        }

        if (isArcadaMode)
        {
            // After 50 arcade spawns the camera runs at the verse speed + 1.0.
            arcade_accelerator += 0.02f;
            Core.GetInstance().mc_MoveCamera.SetSpeedBeats(listSongNotes[last_pos_in_vert].speed+arcade_accelerator);
        }

    }


	NodeData InstanceNode(string _length_id)
	{
        // A bare "U" maps to the long note for the current baseBeats.
        if (_length_id == "U")
            _length_id = "L_"+ baseBeats;
        NodeData tmp_node = null;
        // With no break, the last matching idle note in the buffer is taken. If none matches, null
        // is returned and neither list changes.
        foreach (NodeData nd in listNodesBuffer)
        {
            if (nd.cod_id == _length_id)
            {
                tmp_node = nd;
            }
        }

        if (tmp_node != null)
        {
            tmp_node.tr.localScale = new Vector3(size_scale_node, size_scale_node, size_scale_node);
            listNodesBuffer.Remove(tmp_node);
            listNodesInWork.Add(tmp_node);
        }
        return tmp_node;
    }

    void DestroyNode(NodeData _nd)
	{
		listNodesInWork.Remove(_nd);
		listNodesBuffer.Add(_nd);
        // A returned note is parked at x = -7, and isUse is cleared so the note can be reused.
        _nd.tr.position = new Vector3(-7,0, _nd.tr.position.z);
        if (_nd.cod_id == "L_0.5" || _nd.cod_id == "M_0.5" || _nd.cod_id == "M_0.25")
        {
            _nd.single_hide.Reset();
            _nd.single_hide.enabled = false;
        }
        _nd.isUse = false;
	}

    int GetRandomWay(int _exclude_way_1, int _exclude_way_2)
    {
        List<int> free_ways = new List<int>();
        // Picks one of lanes 0 to 3, excluding the two given lanes. Excluding 1 and 3 leaves 0 or
        // 2; if both exclusions are equal, three lanes remain.
        for (int i = 0; i < 4; i++)
        {
            if (i != _exclude_way_1&&i!=_exclude_way_2)
                free_ways.Add(i);
        }
        return free_ways[Random.Range(0, free_ways.Count)];
    }
    public float GetAccelerator()
    {
        return arcade_accelerator;
    }
}
