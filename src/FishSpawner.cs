/*
 * Singleton that builds levels for the fish game. Start measures the camera view as WorldBounds,
 * puts corner objects on its four corners, restores the saved level and clears, then generates the
 * fish and rocks. _fishCounter tracks fish per colour group. Each CaughtFishMatch from GameLogic
 * lowers the matched group's count, and when every group has at most one fish left the level
 * advances and the clear-and-spawn cycle repeats. Fish that leave the bounds are wrapped to the
 * opposite edge through their OutOfBounds event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Game.Scripts.Logic;
using Random = UnityEngine.Random;

public class FishSpawner : MonoSingleton<FishSpawner>
{
    [SerializeField] private Fish _fishPrefab;
    [SerializeField] private GameObject _rockPrefab;
    [SerializeField] private GameObject _cornerPrefab;

    [SerializeField] private Color[] _fishColors;
    [SerializeField] private Sprite _badFishSprite;
    [SerializeField] LevelData[] levelsData;
    private List<Collider2D> rocksColliders;
    public Rect WorldBounds { get; private set; }

    private int _currentLevel = 1;
    public int CurrentLevel => _currentLevel;
    /// <summary>
    /// Keys are indices into _fishColors; bad fish are not counted.
    /// </summary>
    private readonly Dictionary<int, int> _fishCounter = new Dictionary<int, int>();

    protected override void InternalInit()
    {

    }

    
    private void Start()
    {
        GameLogic.CaughtFishMatch += OnCaughtFishMatch;

        // Viewport (0,0) and (1,1) map to the bottom-left and top-right of the visible world; z is
        // zeroed to the sprite plane.
        var worldMin = Camera.main.ViewportToWorldPoint(new Vector3(0, 0));
        worldMin.z = 0;
        var worldMax = Camera.main.ViewportToWorldPoint(new Vector3(1, 1));
        worldMax.z = 0;
        WorldBounds = new Rect(worldMin, new Vector2(Mathf.Abs(worldMax.x - worldMin.x), Mathf.Abs(worldMax.y - worldMin.y)));

        _currentLevel = GameManager.SavedLevel;
        // A saved level of 0 is treated as level 1.
        if (_currentLevel == 0) _currentLevel = 1;
        CreateCorners();
        StartNewLevel();
    }
    
    private void CreateCorners()
    {
        Vector3 pos = new Vector3(WorldBounds.left, WorldBounds.bottom);
        CreateCorner(pos);
        pos = new Vector3(WorldBounds.left, WorldBounds.top);
        CreateCorner(pos);
        pos = new Vector3(WorldBounds.right, WorldBounds.top);
        CreateCorner(pos);
        pos = new Vector3(WorldBounds.right, WorldBounds.bottom);
        CreateCorner(pos);
    }

    private void CreateCorner(Vector3 pos)
    {
        var corn = Instantiate(_cornerPrefab, transform);
        corn.transform.position = pos;
    }

    private void OnCaughtFishMatch(Fish[] fish)
    {
        // A match of n fish leaves one, so n − 1 leave the count: four matched fish of group 2
        // lower it by 3.
        _fishCounter[fish[0].Group] -= fish.Length - 1;
        if (_fishCounter.Values.All(i => i <= 1))
        {
            IncreaseLevel();
            StartNewLevel();
        }
    }

    private void IncreaseLevel()
    {
        _currentLevel++;
    }
    
    public void StartNewLevel()
    {
        // Every colour key is recreated at zero, so the increments in SpawnFishInside start fresh.
        for (var i = 0; i < _fishColors.Length; i++)
        {
            _fishCounter[i] = 0;
        }
        StartCoroutine(CleanFishCor());
    }

    IEnumerator CleanFishCor()
    {
        var fish = FindObjectsOfType<Fish>();
        // Bad fish and rocks fade together at once; good fish then fade one per second below.
        var unbonusedFish = fish.ToList().FindAll(c => c.isRock || c.Group == Fish.BadFishGroup);
        foreach (var f in unbonusedFish)
        {
            f.FadeOut();
            Destroy(f.gameObject, 3);
        }
        foreach (var f in fish)
        {
            if (f == null || f.CompareTag("Corner"))
                continue;
            if (f.isRock==true || f.Group == Fish.BadFishGroup)
            {
                continue;
            }
            yield return new WaitForSeconds(1f);
            // Fish destroyed during the wait, for example by combining, are skipped.
            if (f == null)
                continue;
            f.FadeOut();
            Destroy(f.gameObject, 3);
        }

        StartCoroutine(DelayedLevelGeneration());
    }

    void ClearLevelFish()
    {
        
    }

    /// <summary>
    /// Levels up to levelsData.Length get one colour with one fish, one bad fish and one rock.
    /// Level 7 beyond that gives min(3+2,5) = 5 colours, amount min(36+7,40) = 40,
    /// max(ceil(7/40),5) = 5 fish per colour, 3 bad fish and 2 rocks.
    /// </summary>
    void GenerateLevel()
    {
        int numberOfGoodFish = 1;
        int amountOfGoodFish = 1;
        int fishPerColor = 1;
        int badFishCount = 1;
        int rockAmount = 1;

        if (_currentLevel > levelsData.Length)
        {
            numberOfGoodFish = Mathf.Min(Mathf.FloorToInt((_currentLevel - 1) / 2f) + 2, 5);
            amountOfGoodFish = Mathf.Min((_currentLevel + numberOfGoodFish) * 3 + _currentLevel, 40);
            fishPerColor = Mathf.Max(Mathf.CeilToInt(_currentLevel / (float)amountOfGoodFish), 5);
            
            badFishCount = Mathf.Min(_currentLevel, 3);
            rockAmount = Mathf.Min(_currentLevel / 3, 3);
        }

        for (int i = 0; i < numberOfGoodFish; i++)
        {
            for (int j = 0; j < fishPerColor; j++)
            {
                SpawnFishInside(i);
            }
        }
        for (int i = 0; i < badFishCount; i++)
        {
            SpawnFishInside(Fish.BadFishGroup);
        }
        // The list is reset so that overlap tests compare only this level's rocks.
        rocksColliders = new List<Collider2D>();
        for (int i = 0; i < rockAmount; i++)
        {
            SpawnRockInside();
        }
    }

    IEnumerator DelayedLevelGeneration()
    {
        var delaytime = 1.4f;
        // The first load of the saved level spawns at once; later levels wait 1.4 s.
        if (_currentLevel == GameManager.SavedLevel)
            delaytime = 0;
        yield return new WaitForSecondsRealTime(delaytime);
        GenerateLevel();
    }


    protected override void InternalOnDestroy()
    {
        GameLogic.CaughtFishMatch -= OnCaughtFishMatch;
    }

    void SpawnRockInside()
    {
        var pos = RandomRockPosition();
        var rock = Instantiate(_rockPrefab, transform);
        Collider2D collider = rock.GetComponent<Collider2D>();
        rock.transform.position = pos;
        // Collider bounds follow a moved transform only once physics syncs it.
        Physics2D.SyncTransforms();
        if (rocksColliders.Count > 0)
        {
            // Retries random spots until this rock overlaps none placed earlier in the level.
            while (rocksColliders.Any(c => c.bounds.Intersects(collider.bounds)))
            {
                rock.transform.position = RandomRockPosition();
                Physics2D.SyncTransforms();
            }
        }
        rocksColliders.Add(collider);
    }

    private Vector3 RandomRockPosition()
    {
        // Keeps rocks within 20–80% of the view width and 20–85% of its height.
        var pos = Camera.main.ViewportToWorldPoint(new Vector3(Random.Range(0.2f, 0.8f), Random.Range(0.2f, 0.85f)));
        pos.z = 0;
        return pos;
    }

    public void SpawnFishInside(int group)
    {
        Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector3(Random.value, Random.value));
        var rnd = Random.value;
        if (rnd < 0.5f)
        {
            // Viewport −1 lies a full view width left of the screen. The first bounds check wraps
            // the fish, so it reappears at the opposite edge.
            pos = Camera.main.ViewportToWorldPoint(new Vector3(-1, Random.value));
        }
        else
        {
            pos = Camera.main.ViewportToWorldPoint(new Vector3(Random.value, -1));
        }
        pos.z = 0;
        var fish = Instantiate(_fishPrefab, transform);
        var fishSr = fish.GetComponent<SpriteRenderer>();
        fish.transform.position = pos;
        // Subscribed before Bind so that the very first bounds check is already heard.
        fish.OutOfBounds += OnOutOfBounds;
        if (group == Fish.BadFishGroup)
        {
            fish.Bind(group, _badFishSprite);
        }
        else
        {
            fish.Bind(group);
            fishSr.material.color = _fishColors[group];
        }

        fish.transform.rotation = Quaternion.Euler(0, 0, Random.value * 360);

        if (group != Fish.BadFishGroup)
            _fishCounter[group]++;
    }


    private void OnOutOfBounds(Fish fish)
    {
        MoveFishToEdge(fish);
    }

    /// <summary>
    /// Changes one axis per call, checked left, bottom, right, top. With bounds x 0–10 and a scaled
    /// forward of (−1,0), a fish at x −2 moves to 11 and swims back into view.
    /// </summary>
    public void MoveFishToEdge(Fish fish)
    {
        var position = fish.transform.position;
        if (position.x < WorldBounds.x)
        {
            position.x = WorldBounds.xMax-fish.GetScaledForward().x;
        }
        else if (position.y < WorldBounds.y)
        {
            position.y = WorldBounds.yMax-fish.GetScaledForward().y;
        }
        else if (position.x > WorldBounds.xMax)
        {
            position.x = WorldBounds.xMin- fish.GetScaledForward().x;
        }
        else if (position.y > WorldBounds.yMax)
        {
            position.y = WorldBounds.yMin- fish.GetScaledForward().y;
        }

        fish.transform.position = position;
    }
}
