/*
 * Runs a loop of timed repair rounds. STARTFINALGAME resets counters and UI and calls START_GAME,
 * which spawns a random ship body and plays its arrival. One second later GenerateHoles places the
 * holes, and one second after that GameStartDelay sets gameStarted. Update runs the countdown only
 * while gameStarted is true and gameOver is false; at zero it ends the run and lists the stored
 * scoreboard. Each HoleDestoryed call counts one repair; when every spawned hole is fixed,
 * rotateObject sends the ship away and then calls START_GAME for the next ship. Scores persist in
 * PlayerPrefs under "ScoreBoard" as entries of the form name-level, each followed by '_'.
 */
using System.Collections;
using System.Collections.Generic;
using Essential_Kit;
using MeshTracker;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManaget : MonoBehaviour
{
    public bool gameStarted;
    public bool gameOver;



    [Space]
    public int holesCount=3;
    public int raiseHolesBy=2;
    public int maxHoles=15;
    [Space]
    public int spawnedHoles;
    public int repairedHoles;

    [Space]
    public float startingTimer=30;
    public float minimumTime=10;
    public float currentTimer;
    /// <summary>
    /// Ships fixed in this run. It is both the saved score and the number of seconds cut from the
    /// next ship's timer.
    /// </summary>
    public int currentTimerLevel;

    [Space]
    public Text holesInfoStats;
    public Text timerInfoStats;
    public Text queueInfoStats;

    public GameObject GameGUI;
    public GameObject MenuGUI;
    public GameObject GameOverGUI;
    public Text finalStats;
    public InputField playerName;
    public Text scoreboardContent;

    public GameObject harder;

    [Space]
    public Animation ShipAnimator;
    public MeshTracker_Track mainCameraTracker;
    [Space]
    public GameObject[] BodyPrefabs;
    public GameObject[] HolePrefabs;
    public Transform shipsRoot;

    [Space]
    public BoxCollider spawnWall1;
    public BoxCollider spawnWall2;
    [Space]
    public AudioClip[] OST;
    public AudioSource OSTAudio;
    public AudioSource DefaultAudio;

    public AudioClip ShipComing;
    public AudioClip ShipLeaving,ShipFixDefault,ShipFixCorrect;
    public AudioSource EndSound;
    /// <summary>
    /// Index into OST, shared by musicPlay and the E key.
    /// </summary>
    int currentAudio;
    Coroutine musicRoutine;
    /// <summary>
    /// Kept so that STARTFINALGAME can stop a ship that is still leaving.
    /// </summary>
    Coroutine leavingRoutine;

    private void Awake()
    {
        musicRoutine = StartCoroutine(musicPlay());
    }

    /// <summary>
    /// Plays the OST clips in order, waiting for each one to finish and wrapping to 0 after the
    /// last. OST needs at least one clip, because the array is read before any length check.
    /// </summary>
    IEnumerator musicPlay()
    {
        while (true)
        {
            OSTAudio.clip = OST[currentAudio];
            OSTAudio.Play();
            yield return new WaitWhile(() => OSTAudio.isPlaying);
            currentAudio++;
            if (currentAudio >= OST.Length)
            {
                currentAudio = 0;
            }
        }
    }

    public void STARTFINALGAME()
    {
        // gameOver must be cleared before START_GAME, which returns at once while it is set.
        // gameStarted stays false until the new holes exist.
        gameOver = false;
        gameStarted=false;
        
        // A ship still leaving from the last round must not replace the new one when it is gone.
        if (leavingRoutine != null)
        {
            StopCoroutine(leavingRoutine);
        }

        // Restores the normal camera shake, which HoleDestoryed raises once the harder stage
        // begins.
        Camera.main.GetComponent<AddEssential_CameraShake>().CameraShake_Amount = 0.235f;
        Camera.main.GetComponent<AddEssential_CameraShake>().CameraShake_Rate = 4f;
        harder.SetActive(false);
        currentTimer = 0;
        currentTimerLevel = 0;
        holesCount = 3;
        repairedHoles = 0;
        spawnedHoles = 0;
        holesInfoStats.text="";
        timerInfoStats.text="";
        queueInfoStats.text="0";
        GameGUI.SetActive(true);
        GameOverGUI.SetActive(false);
        MenuGUI.GetComponent<Animation>().Play("GUIMenu_FuckOff");
        START_GAME();
        
        // The menu is switched off one second later, after its animation has had time to play.
        Invoke("DisableMainUI",1f);
    }
    /// <summary>
    /// Saves the name together with currentTimerLevel. Underscores in the name become spaces
    /// because '_' separates entries, and only the last 10 entries are kept. For example, stored
    /// "Ann-4_Bob-2_" plus Cy at level 7 becomes "Ann-4_Bob-2_Cy-7_".
    /// </summary>
    public void ApplyPlayer()
    {
        if (string.IsNullOrEmpty(playerName.text))
        {
            playerName.text="DefaultPlayer";
        }
        playerName.text=playerName.text.Replace("_"," ");

        List<string> currentScorelist=new List<string>();
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("ScoreBoard")))
        {
            // RemoveEmptyEntries drops the empty piece after the final '_'.
            currentScorelist.AddRange(PlayerPrefs.GetString("ScoreBoard").Split(new[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries));
        }
        string stats=playerName.text+"-"+currentTimerLevel.ToString();
        
        currentScorelist.Add(stats);
        // Adding an 11th entry removes the oldest one, at index 0.
        if (currentScorelist.Count>10)
        {
            currentScorelist.RemoveAt(0);
        }

        string totalstats="";
        foreach (var stat in currentScorelist)
        {
            totalstats+=stat+"_";
        }
        PlayerPrefs.SetString("ScoreBoard",totalstats);

        playerName.text="";
    }
    public void BackToMenu()
    {
        
        GameOverGUI.SetActive(false);
        MenuGUI.SetActive(true);
        MenuGUI.GetComponent<Animation>().Play("GUIMenu_Back");
    }
    public void DisableMainUI()
    {
        MenuGUI.SetActive(false);
    }

    void Update()
    {


        // R wipes every PlayerPrefs key, the scoreboard included.
        if (Input.GetKeyDown(KeyCode.R) && !playerName.isFocused)
        {
            PlayerPrefs.DeleteAll();
        }

        #region Game OST

            // E moves to the next track with wraparound. Restarting the coroutine makes the new
            // clip play at once instead of after the current one ends.
            if (Input.GetKeyDown(KeyCode.E) && !playerName.isFocused)
            {
            currentAudio++;
                if (currentAudio>=OST.Length)
                {
                    currentAudio=0;
                }
                if (musicRoutine != null)
                {
                    StopCoroutine(musicRoutine);
                }
                musicRoutine = StartCoroutine(musicPlay());
            }

            #endregion

        // These keys and the music keys are read before the gameOver and gameStarted checks, so
        // they also work in menus; none of them acts while a name is typed into playerName.
        if (Input.GetKeyDown(KeyCode.Alpha1) && !playerName.isFocused)
        {
            QualitySettings.SetQualityLevel(0);
            Camera.main.GetComponent<Aura2API.AuraCamera>().enabled=true;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2) && !playerName.isFocused)
        {
            QualitySettings.SetQualityLevel(1);
            Camera.main.GetComponent<Aura2API.AuraCamera>().enabled=false;
        }

        if (gameOver)
        {
            return;
        }

        if (!gameStarted)
        {
            return;
        }

        #region Time System

        // Escape zeroes the timer, so the check below ends the run in this same frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            currentTimer = 0;
        }

        currentTimer -= Time.deltaTime;
        timerInfoStats.text = currentTimer.ToString("F1");
        if (currentTimer <= 0)
        {
            // With gameOver set, Update stops timing, HoleDestoryed ignores repairs, and
            // START_GAME returns early. The rotateObject started here therefore brings no new
            // ship.
            gameOver = true;


            currentTimer = 0;
            timerInfoStats.text = currentTimer.ToString("F1");
            ShipAnimator.Play("ShipLeavin");
            leavingRoutine = StartCoroutine(rotateObject(ShipAnimator.GetComponentInChildren<EssKIT_Camera>().gameObject));
            ShipAnimator.GetComponentInChildren<EssKIT_Camera>().enabled=false;
            ShipAnimator.GetComponentInChildren<Collider>().enabled=false;
            EndSound.Play();
            finalStats.text="you have fixed <b>"+currentTimerLevel.ToString()+"</b> ships!";
            //Ranking System
            List<string> fromMemory=new List<string>();
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("ScoreBoard")))
            {
                // Without RemoveEmptyEntries, the trailing empty entry is kept; it has no '-', so
                // the cut check skips it.
                fromMemory.AddRange(PlayerPrefs.GetString("ScoreBoard").Split('_'));
            }
            scoreboardContent.text="";
            foreach (var stat in fromMemory)
            {
                // The level follows the last '-', so a name may hold '-' too.
                int cut=stat.LastIndexOf('-');
                if (cut>=0)
                {
                    scoreboardContent.text+=stat.Substring(0,cut)+" fixed "+stat.Substring(cut+1)+" ships\n";
                }
                
            }

            GameOverGUI.SetActive(true);
            GameGUI.SetActive(false);
        }

        #endregion

    }
    /// <summary>
    /// Returns early while gameOver is set. Otherwise it resets the ship camera, replaces the ship
    /// body with a random prefab under shipsRoot, and schedules hole generation.
    /// </summary>
    public void START_GAME()
    {
        if (gameOver)
        {
            return;
        }

        DefaultAudio.clip=ShipComing;
        DefaultAudio.Play();

        // One second less per ship fixed: with startingTimer 30, the ship at level 5 gets 25 s, and
        // no ship gets less than minimumTime.
        currentTimer = Mathf.Max(startingTimer- currentTimerLevel, minimumTime);
        ShipAnimator.GetComponentInChildren<EssKIT_Camera>().enabled=true;
        ShipAnimator.GetComponentInChildren<EssKIT_Camera>().RESET();

        // Removes any ship body still under the animator, found through its Collider. This covers
        // a ship left behind when STARTFINALGAME stopped rotateObject early.
        if (ShipAnimator.GetComponentInChildren<Collider>())
        {
            Destroy(ShipAnimator.GetComponentInChildren<Collider>().gameObject);
        }
        GameObject currentShip = Instantiate(BodyPrefabs[Random.Range(0, BodyPrefabs.Length)], shipsRoot.transform);
        currentShip.transform.localPosition = Vector3.zero;
        // The body prefab must carry a MeshTracker_Object, whose startRot gives the initial
        // rotation.
        currentShip.transform.localRotation = Quaternion.Euler(currentShip.GetComponent<MeshTracker_Object>().startRot);

        // Random.Range(0, 6) returns 0 to 5, so 4 out of 6 ships turn on one random engine and one
        // random wing child. The body must contain children named Engines1-3 and Wings1-3.
        if (Random.Range(0, 6) > 1)
        {
            List<GameObject> engines = new List<GameObject>();
            engines.Add(currentShip.transform.Find("Engines1").gameObject);
            engines.Add(currentShip.transform.Find("Engines2").gameObject);
            engines.Add(currentShip.transform.Find("Engines3").gameObject);
            List<GameObject> wings = new List<GameObject>();
            wings.Add(currentShip.transform.Find("Wings1").gameObject);
            wings.Add(currentShip.transform.Find("Wings2").gameObject);
            wings.Add(currentShip.transform.Find("Wings3").gameObject);

            engines[Random.Range(0, engines.Count)].SetActive(true);
            wings[Random.Range(0, wings.Count)].SetActive(true);
        }


        ShipAnimator.Play("ShipComin");
        StartCoroutine(waitforGen());


    }

    /// <summary>
    /// Generates the holes one second after the arrival animation starts.
    /// </summary>
    IEnumerator waitforGen()
    {
        yield return new WaitForSeconds(1f);
        GenerateHoles();
    }
    /// <summary>
    /// Sets repairedHoles one short of spawnedHoles, so the HoleDestoryed call that follows
    /// completes the ship.
    /// </summary>
    [ContextMenu("WIN")]
    public void Win()
    {
        repairedHoles = spawnedHoles - 1;
        HoleDestoryed();
    }
    /// <summary>
    /// Leaves one second on the clock, so the run ends through the normal countdown, but only while
    /// gameStarted is true.
    /// </summary>
    [ContextMenu("LOSE")]
    public void Lost()
    {
        currentTimer = 1;
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
    public void HoleDestoryed()
    {
        // Holes stay clickable while the ship leaves after game over; they no longer count.
        if (gameOver)
        {
            return;
        }
        repairedHoles++;
        // For example, the second repair on a five-hole ship shows "2 of 5 issues fixed".
        holesInfoStats.text = repairedHoles.ToString() + " of " + spawnedHoles.ToString() + " issues fixed";
        if (repairedHoles == spawnedHoles)
        {
            DefaultAudio.clip=ShipLeaving;
            DefaultAudio.Play();

            // The timer pauses while the ship leaves and the next one arrives. GameStartDelay
            // turns it back on after the new holes exist.
            gameStarted = false;
            //Next ship

            holesInfoStats.text = "Well Done!\nNext ship arriving...";
            ShipAnimator.Play("ShipLeavin");
            leavingRoutine = StartCoroutine(rotateObject(ShipAnimator.GetComponentInChildren<EssKIT_Camera>().gameObject));
            ShipAnimator.GetComponentInChildren<EssKIT_Camera>().enabled=false;
            ShipAnimator.GetComponentInChildren<Collider>().enabled=false;

            holesCount += raiseHolesBy;
            holesCount = Mathf.Clamp(holesCount, 3, maxHoles);

            currentTimerLevel++;

            queueInfoStats.text=currentTimerLevel.ToString();

            // This uses the level after the increment. With startingTimer 30 it becomes true from
            // level 15 on, when the next ship gets 15 s or less; the camera shake is raised and
            // harder is shown.
            if (startingTimer-currentTimerLevel<=15)
            {
                Camera.main.GetComponent<AddEssential_CameraShake>().CameraShake_Amount = 1f;
                Camera.main.GetComponent<AddEssential_CameraShake>().CameraShake_Rate = 8f;
                harder.SetActive(true);
                
            }

        }
    }
    /// <summary>
    /// Over 3 s, moves the target's rotation a 3 * deltaTime fraction of the way toward identity
    /// each frame, so the turn slows as it nears the end. Afterwards it destroys the ship body and
    /// calls START_GAME.
    /// </summary>
    IEnumerator rotateObject(GameObject targ)
    {
        Quaternion rot = targ.transform.rotation;
        float rotTimer = 0;
        ShipAnimator.GetComponentInChildren<EssKIT_Camera>().ResetZoom();
        while (rotTimer < 3)
        {
            rot = Quaternion.Lerp(rot, Quaternion.identity, 3 * Time.deltaTime);
            targ.transform.rotation = rot;

            rotTimer += Time.deltaTime;
            yield return null;
        }
        if (ShipAnimator.GetComponentInChildren<Collider>())
        {
            Destroy(ShipAnimator.GetComponentInChildren<Collider>().gameObject);
        }
        

        START_GAME();
    }
    /// <summary>
    /// Makes holesCount attempts. Each attempt takes a random hole prefab and a random point on one
    /// of the two spawn walls, with x and y within plus or minus the collider size of the wall's
    /// centre. The hole is turned toward shipsRoot and snapped to where a forward ray hits a
    /// collider tagged "Finish". Holes left more than 0.15 from shipsRoot are destroyed and not
    /// counted.
    /// </summary>
    public void GenerateHoles()
    {
        spawnedHoles = 0;
        repairedHoles = 0;
        List<GameObject> spawnedHolesObj=new List<GameObject>();

        for (int i = 0; i < holesCount; i++)
        {
            GameObject currentHole = Instantiate(HolePrefabs[Random.Range(0, HolePrefabs.Length)]);
            if (Random.Range(0,2)==0)
            {
                currentHole.transform.position = new Vector3(spawnWall1.transform.position.x + Random.Range(-spawnWall1.size.x, spawnWall1.size.x), 
                                                            spawnWall1.transform.position.y + Random.Range(-spawnWall1.size.y, spawnWall1.size.y), 
                                                            spawnWall1.transform.position.z);
            }
            else
            {
                currentHole.transform.position = new Vector3(spawnWall2.transform.position.x + Random.Range(-spawnWall2.size.x, spawnWall2.size.x),
                                                            spawnWall2.transform.position.y + Random.Range(-spawnWall2.size.y, spawnWall2.size.y),
                                                            spawnWall2.transform.position.z);
            }
            // Hole colliders stay off during placement so that a later hole's ray cannot stop on
            // an earlier hole. They are switched back on after the loop.
            currentHole.GetComponent<Collider>().enabled=false;

            currentHole.transform.localScale/=2;
            currentHole.transform.LookAt(shipsRoot.transform.position);
            Ray r=new Ray(currentHole.transform.position,currentHole.transform.forward);
            RaycastHit hit;
            if (Physics.Raycast(r,out hit) && hit.collider && hit.collider.tag=="Finish")
            {
                currentHole.transform.position=hit.point;
            }
            if(Vector3.Distance(currentHole.transform.position,shipsRoot.position) > 0.15f)
            {
                Destroy(currentHole.gameObject);
                continue;
            }
            // The hole is parented to the first child of shipsRoot, so it moves with that object
            // and is destroyed with it.
            currentHole.transform.parent = shipsRoot.transform.GetChild(0);
            

            Destroy(currentHole.GetComponent<MeshTracker_Track>(), 0.5f);
            spawnedHolesObj.Add(currentHole);

            spawnedHoles++;
        }
        foreach (var hole in spawnedHolesObj)
        {
            hole.GetComponent<Collider>().enabled=true;
        }

        // The counters were zeroed above, so this shows, for example, "0 of 5 issues fixed".
        holesInfoStats.text = repairedHoles.ToString() + " of " + spawnedHoles.ToString() + " issues fixed";

        // The countdown begins one second after the holes are placed.
        Invoke("GameStartDelay", 1f);
    }
    public void GameStartDelay()
    {
        gameStarted = true;
    }
}
