/*
 * Builds a square grid of road cells at runtime and turns it into a level. Scattered key points
 * are joined by L-shaped roads, and the grid is optionally cut and cleaned down to one connected
 * network. Road tiles, background scatter, characters, dumperPrefab copies and lootboxes are then
 * instantiated. MapGenerationCoruetine runs this pipeline in one pass over the shared bool map,
 * which the public helpers also read: neighbour queries, world/map conversion, forward distance
 * and path search. InstantiateRoads must run before anything that reads roadMap, filledPoints or
 * potencialSpawnPoints. After generation a coroutine keeps topping lootboxes back up to
 * lootboxCount, and RemoveSpawnedLootBox frees slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class MapGenerator : MonoBehaviour
{
    public GameManager gameManager;

	public RoadsSpritePack roadsSpritePack;
	[Header("Назначить родителем карты")]
	public Transform mapParent;

	/// <summary>
	/// Road flags indexed [x, y]. Generation sets cells to true only in 1..mapSize-2, so the outer
	/// ring stays false and code can read x±1 and y±1 of any road cell without bounds checks.
	/// </summary>
	[HideInInspector]
	public bool[,] map;
	/// <summary>
	/// Renderer of each road tile by cell, null for empty cells; filled by InstantiateRoads and
	/// read for the world positions of spawns and dumpers.
	/// </summary>
	SpriteRenderer[,] roadMap;
	[Header("Префаб дороги")]
	public GameObject roadPrefab;
	[Header("Префаб задника")]
	public GameObject backPrefab;
	[Header("Префаб разбросанных обьектов")]
	public GameObject backObjPrefab;
	/// <summary>
	/// Cached from roadPrefab; its size is the world size of one cell in every map/world
	/// conversion.
	/// </summary>
	SpriteRenderer roadRend;
	public SpriteRenderer RoadRend
	{
		get { return roadRend; }
	}
	public UnityEvent generateFinishEvents;
	#region Process
	[Header("Псевдорандомная генерация карты")]
	public bool usePseudoRandom;
	[Header("Нужно ли чистить от мелочей")]
	public bool isClearMethodUse;
	int randomIndex = 0;
	#region genereation
	//back
	SpriteRenderer objBackGrassRend;
	[Header("Заполненность мусором")]
	[Range(0, 1)]
	public float rubbishFilling = 1;
	/// <summary>
	/// Scales the average scatter sprite size into the box that must stay clear of other scatter
	/// and of road tiles.
	/// </summary>
	[Header("Коэффицент расстояния мусора до ближайших обьектов")]
	[Range(0, 2)]
	public float rubbishNeedDistanceFromOtherObjects = 1.2f;
	/// <summary>
	/// Scales the largest scatter sprite size into the box in which nearby sprite types are
	/// counted.
	/// </summary>
	[Header("На каком расстоянии чекать спрайты")]
	public float rubbishCheckSpriteArea = 5;
	#endregion
	/// <summary>
	/// Set in Awake, so the most recently awakened instance wins.
	/// </summary>
	public static MapGenerator Instance
	{
		get { return instance; }
	}
	static MapGenerator instance = null;
	/// <summary>
	/// isGenerating blocks overlapping runs; isMapGenerated lets OnEnable know a map exists.
	/// </summary>
	private bool isGenerating = false;
	private bool isMapGenerated = false;
	Coroutine generatingCoruetine = null;
	#endregion
	#region thing spawn
	[Header("Префаб ловушки")]
	public GameObject trapPrefab;
	[Header("Пружина")]
	public GameObject dumperPrefab;
	[Header("Префаб персонажа")]
	public GameObject charackterPrefab;
	[Header("Префаб лутбокса")]
	public LootboxScript[] lootboxPrefab;
	Coroutine spawnLootboxesCoroutine = null;
	int count = 0;
	#endregion
	#region Settings
	/// <summary>
	/// Road cells in the order InstantiateRoads created them; AddDumpers scans them for dead ends.
	/// </summary>
	List<Vector2Int> filledPoints = new List<Vector2Int>();
	/// <summary>
	/// Road tile renderers that GenerateBack keeps scatter away from.
	/// </summary>
	List<Renderer> roadPartsObjects = new List<Renderer>();
	[Header("Размер карты")]
	public int mapSize = 20;
	[Range(0, 1)]
	[Header("Заполнение")]
	public float filling = 1f;
	int keyPointCount = 5;
	/// <summary>
	/// Per-axis minimum gap between key points, and also the gap a connection target must exceed.
	/// </summary>
	public int minDistance = 3;
	/// <summary>
	/// Replaced on each InstantiateRoads run; SpawnCharacters removes the cells it uses, and the
	/// lootbox spawner keeps a reference to this list.
	/// </summary>
	List<Vector2Int> potencialSpawnPoints = new List<Vector2Int>();
	[Header("Данные для дебага")]
	public bool isDebug = false;
	[Header("Количество противников")]
	public int enemiesCount = 10;
	[Header("Брать количество противников из префсов")]
	public bool realPlayersNumber = true;
	[Header("Нужно ли создавать игрока")]
	public bool isGeneratePlayer = true;
	List<Charackter> spawnedCharackters = new List<Charackter>();
	/// <summary>
	/// Measured in cells, compared with a Euclidean distance truncated to int.
	/// </summary>
	int minDistanceBetweenCharackters = 3;
	[Header("Количество лутбоксов")]
	public int lootboxCount = 10;
	List<LootboxScript> spawnedLootboxes = new List<LootboxScript>();
	/// <summary>
	/// One live-box counter per lootboxPrefab index, sized in Awake.
	/// </summary>
	List<int> spawnedLootboxesTypesCount = new List<int>();
	/// <summary>
	/// Seconds between spawner checks; each check adds at most one box.
	/// </summary>
	[Header("Частота спавна лутбоксов, с")]
	public float spawnFrequency = 5;
	[Header("Нужно ли разделять длинные дороги")]
	public bool isCutLongRoad = true;
	[Header("Максимальная длина дороги")]
	public int maxRoadLength = 5;
	[Header("Сколько резать")]
	public int cutLength = 3;
	/// <summary>
	/// The gap length is drawn between (1 - cutLengthRandomizer) * cutLength and cutLength, so 0
	/// gives a fixed length.
	/// </summary>
	[Header("Добавление рандома в отрезание")]
	[Range(0, 1)]
	public float cutLengthRandomizer = 1;
	Vector2Int startPathPos = Vector2Int.one * -1;
	Vector2Int endPathPos = Vector2Int.one * -1;
	#endregion

	private void Awake()
	{
		instance = this;
		// Must be cached before generation, which places tiles and converts positions with it.
		roadRend = roadPrefab.GetComponent<SpriteRenderer>();

		if (realPlayersNumber)
		{
			// Falls back to the Inspector value when the key is missing.
			enemiesCount = PlayerPrefs.GetInt("PlayersNumber", enemiesCount);
		}
		// Counters are sized here, before generation, because generation runs inside this Awake.
		for (int i = 0; i < lootboxPrefab.Length; i++)
		{
			spawnedLootboxesTypesCount.Add(0);
		}

		// StartCoroutine runs the coroutine up to its first yield, which comes after
		// GenerateMapFinish, so the whole level exists before Awake returns.
		GenerateMapStart();
	}

	// Start is called before the first frame update
	void Start()
	{

	}

	/// <summary>
	///Generate back at mapParent. Call it after Generate route 
	/// </summary>
	public void GenerateBack()
	{
		//освобождаем согласно размерам мапы
		SpriteRenderer[] snapRoadRends = mapParent.GetComponentsInChildren<SpriteRenderer>();
		// Needs at least one renderer under mapParent; the first seeds the bounds that the loop
		// then grows to cover every road tile.
		Bounds bounds = snapRoadRends[0].bounds;
		Bounds camBounds = BaseHelpScript.OrthographicBounds(Camera.main);
		foreach (SpriteRenderer r in snapRoadRends)
		{
			bounds = BaseHelpScript.GrowBounds(bounds, r.bounds);
		}
		// The grass back is centered on the road bounds and sized to match them.
		GameObject backSnap = Instantiate(backPrefab, mapParent);
		objBackGrassRend = backSnap.GetComponent<SpriteRenderer>();
		objBackGrassRend.transform.position = bounds.center;
		objBackGrassRend.size = new Vector2(bounds.size.x, bounds.size.y);

		// The average sprite size sets the clear box; the largest sets the object count and the
		// type-check box.
		Vector3 middleSpriteSize = Vector2.zero;
		Vector3 maxSpriteSize = Vector2.zero;
		for (int i = 0; i < roadsSpritePack.backObjesct.Count; i++)
		{
			Vector3 size = roadsSpritePack.backObjesct[i].sp.bounds.size;
			if (size.x > maxSpriteSize.x)
			{
				maxSpriteSize.x = size.x;
			}
			if (size.y > maxSpriteSize.y)
			{
				maxSpriteSize.y = size.y;
			}
			middleSpriteSize += size;
		}
		middleSpriteSize /= roadsSpritePack.backObjesct.Count;
		Debug.Log("middle size = " + middleSpriteSize);
		Debug.Log("max size = " + maxSpriteSize);
		// Example: a 40 x 30 back with a largest sprite of 2 x 2 gives 20 x 15, so at
		// rubbishFilling 1 the loop below places 20 * 15 / 4 = 75 objects.
		Vector2Int needObjCount = new Vector2Int((int)(objBackGrassRend.size.x / maxSpriteSize.x), (int)(objBackGrassRend.size.y / maxSpriteSize.y));
		Debug.Log("need back obj cout = " + needObjCount);
		List<SpriteRenderer> spawnedObjBack = new List<SpriteRenderer>();
		for (int i = 0; i < (needObjCount.x * needObjCount.y) * rubbishFilling * 1f / 4f; i++)
		{
			Vector3 pos = Vector3.zero;
			int safeCounter = 0;
			// Up to 100 random tries; if none is clear, the last tried position is still used.
			while (safeCounter < 100)
			{
				safeCounter++;
				pos = new Vector3(UnityEngine.Random.Range(objBackGrassRend.bounds.min.x, objBackGrassRend.bounds.max.x), UnityEngine.Random.Range(objBackGrassRend.bounds.min.y, objBackGrassRend.bounds.max.y), 0);
				bool isGood = true;
				for (int j = 0; j < spawnedObjBack.Count; j++)
				{
					if (i != j)
					{
						// Rejects a spot whose clear box touches an earlier scatter object.
						if (spawnedObjBack[j].bounds.Intersects(new Bounds(pos, middleSpriteSize * rubbishNeedDistanceFromOtherObjects)))
						{
							isGood = false;
							break;
						}
					}
				}
				// The same test against every road tile keeps scatter off the roads.
				for (int j = 0; j < roadPartsObjects.Count; j++)
				{
					if (roadPartsObjects[j] != null)
					{
						if (roadPartsObjects[j].bounds.Intersects(new Bounds(pos, middleSpriteSize * rubbishNeedDistanceFromOtherObjects)))
						{
							isGood = false;
							break;
						}
					}
				}
				if (isGood)
					break;
			}

			backSnap = Instantiate(backObjPrefab, mapParent);
			SpriteRenderer backSpriteRendSnap = backSnap.GetComponent<SpriteRenderer>();
			List<int> reqCounter = new List<int>();
			for (int j = 0; j < roadsSpritePack.backObjesct.Count; j++)
			{
				reqCounter.Add(0);
			}
			// Counts, per sprite type, the earlier objects inside the wider check box around the
			// chosen spot.
			for (int j = 0; j < spawnedObjBack.Count; j++)
			{
				if (i != j)
				{
					if (spawnedObjBack[j].bounds.Intersects(new Bounds(pos, maxSpriteSize * rubbishCheckSpriteArea)))
					{
						reqCounter[roadsSpritePack.IndexOfBackObjectsSprite(spawnedObjBack[j].sprite)]++;
					}
				}
			}
			// want0 collects types absent nearby; wantedIndex tracks the least-used type, with the
			// first one winning ties.
			List<int> want0 = new List<int>();
			int wantedIndex = -1;
			int wantedCount = 0;
			for (int j = 0; j < reqCounter.Count; j++)
			{
				if (reqCounter[j] == 0)
				{
					want0.Add(j);
				}
				if (wantedIndex == -1 || reqCounter[j] < wantedCount)
				{
					wantedIndex = j;
					wantedCount = reqCounter[j];
				}
			}
			// A random absent type is preferred; only when every type appears nearby is the
			// least-used one taken. Example: counts {2,0,1,0} pick index 1 or 3 at random, while
			// {2,1,3} picks index 1.
			int sIndex = want0.Count == 0 ? wantedIndex : want0[UnityEngine.Random.Range(0, want0.Count)];
			backSpriteRendSnap.sprite = roadsSpritePack.backObjesct[sIndex].sp;
			backSnap.transform.position = pos;
			backSnap.transform.rotation = Quaternion.Euler(0, 0, roadsSpritePack.backObjesct[sIndex].GetRandomAngle());
			spawnedObjBack.Add(backSpriteRendSnap);
		}

		// Enlarged only after scatter placement, so scatter stays within the road bounds while the
		// grass gains ten camera heights in both width and height.
		objBackGrassRend.size = new Vector2(bounds.size.x + camBounds.size.y * 10, bounds.size.y + camBounds.size.y * 10);

	}
	public SpriteRenderer BackRenderer
	{
		get { return objBackGrassRend; }
	}

	public List<Vector2Int> FilledPoints
	{
		get { return filledPoints; }
	}

	[ContextMenu("Generate map coruetine")]
	public void GenerateMapStart()
	{
		// Re-entry guard; a call while isGenerating is true does nothing.
		if (!isGenerating)
		{
			isGenerating = true;
			isMapGenerated = false;
			generatingCoruetine = StartCoroutine(MapGenerationCoruetine());
		}
	}

	/// <summary>
	/// Called at the end of MapGenerationCoruetine; clears the guard and fires the
	/// generateFinishEvents listeners.
	/// </summary>
	public void GenerateMapFinish()
	{
		isMapGenerated = true;
		isGenerating = false;
		generatingCoruetine = null;
		generateFinishEvents.Invoke();
		Debug.Log("Generating finished");
	}

	/// <summary>
	/// Picks any entry of potencialSpawnPoints: road cells with at least two straight neighbours,
	/// minus those taken by characters at generation. An empty list throws, since Random.Range(0,
	/// 0) returns 0.
	/// </summary>
	public Vector2Int GetRandomEmptyPoint()
	{
		return potencialSpawnPoints[UnityEngine.Random.Range(0, potencialSpawnPoints.Count)];
	}

	/// <summary>
	/// All work happens before the single yield at the end, so one StartCoroutine step builds the
	/// whole level. Road tiles must exist before the background measures them and before spawning
	/// reads roadMap and potencialSpawnPoints.
	/// </summary>
	[ContextMenu("Generate map")]
	public IEnumerator MapGenerationCoruetine()
	{
		if (!usePseudoRandom)
		{
			randomIndex++;
		}
		System.Random rand = new System.Random(randomIndex);
		// Destroys the characters, lootboxes and mapParent children of any earlier run before the
		// lists are reset.
		ClearMap();
		roadPartsObjects.Clear();
		filledPoints.Clear();
		keyPointCount = (int)((mapSize / (minDistance + 1)) * filling);
		Debug.Log("Map size = " + mapSize);
		map = new bool[mapSize, mapSize];
		for (int i = 0; i < mapSize; i++)
		{
			for (int j = 0; j < mapSize; j++)
			{
				map[i, j] = false;
			}
		}
		Debug.Log("min distance = " + minDistance);
		List<Vector2Int> keyPoints = new List<Vector2Int>();

		// The map is split into partSize squares with one key point tried per square. Example:
		// minDistance 3, filling 1 gives 6. Filling 0 divides by zero; the quotient is capped at
		// mapSize (one square) and the size kept at least 1, so minDistance 0 still advances.
		int partSize = Mathf.Max(1, (int)Mathf.Min(minDistance / filling, mapSize) * 2);

		// Example: mapSize 20 with partSize 6 visits squares starting at 0, 6, 12 and 18; the last
		// square reaches past the map, and points placed there are dropped below.
		for (int i = 0; i < mapSize; i += partSize)
		{
			for (int j = 0; j < mapSize; j += partSize)
			{
				bool accept = false;
				Vector2Int variant = Vector2Int.zero;
				// Each square gets mapSize * 2 tries; when they run out, the last variant is still
				// added even if it is too close.
				int counter = mapSize * 2;

				while (!accept)
				{
					accept = true;
					variant = new Vector2Int(i + UnityEngine.Random.Range(0, partSize), j + UnityEngine.Random.Range(0, partSize));
					for (int k = 0; k < keyPoints.Count; k++)
					{
						Vector2 dist = new Vector2(Mathf.Abs(variant.x - keyPoints[k].x), Mathf.Abs(variant.y - keyPoints[k].y));
						// A candidate fails if it is closer than minDistance on either axis.
						// Example: minDistance 3, an existing key at (4,4) and a candidate at
						// (9,6): dy is 2, so it is rejected.
						if (dist.x < minDistance || dist.y < minDistance)
						{
							accept = false;
							break;
						}
					}
					counter--;
					if (counter <= 0)
					{
						accept = false;
						break;
					}
				}
				keyPoints.Add(variant);

			}
		}

		// Removes one out-of-range key point per pass and then rescans, since RemoveAt shifts
		// indices. Keeping points within 1..mapSize-2 lets FloatPointOnMap read the cells on both
		// sides without leaving the array.
		while (true)
		{
			bool nothingRemoved = true;
			for (int i = 0; i < keyPoints.Count; i++)
			{
				if (keyPoints[i].x < (mapSize - 1) && keyPoints[i].y < (mapSize - 1))
				{
					if (keyPoints[i].x >= 1 && keyPoints[i].y >= 1)
					{
						continue;
					}
				}
				keyPoints.RemoveAt(i);
				nothingRemoved = false;
				break;
			}
			if (nothingRemoved)
				break;
		}
		List<Vector2Int> usedPoints = new List<Vector2Int>();
		List<int>[] comingPoints = new List<int>[keyPoints.Count];
		for (int i = 0; i < keyPoints.Count; i++)
		{
			comingPoints[i] = new List<int>();
		}
		//соединяем все точки дорогой
		for (int i = 0; i < keyPoints.Count; i++)
		{
			// Each key point is joined to up to two points that have not yet served as a start:
			// one chosen on x gaps and one on y gaps.
			Vector2Int from = keyPoints[i];
			Vector2Int to;
			Vector2Int index = new Vector2Int(-1, -1);
			Vector2 minDist = new Vector2(0, 0);

			//ищем ближайшую онку к данной по обеим координатам
			for (int j = 0; j < keyPoints.Count; j++)
			{
				to = keyPoints[j];
				// usedPoints holds earlier starts, so each pair is joined from one side only; the
				// last key point finds no candidate and draws nothing itself.
				if (from == to || usedPoints.Contains(to))
				{
					continue;
				}

				Vector2 dist = new Vector2(Mathf.Abs(to.x - from.x), Mathf.Abs(to.y - from.y));
				// The first candidate seeds both indices unconditionally; a later one replaces it
				// on an axis only if its gap there exceeds minDistance and is below the current
				// best. Example: minDistance 3, first dx 8, next dx 5 replaces it, and a dx of 2
				// never does.
				if ((dist.x > minDistance && dist.x < minDist.x) || index.x == -1)
				{
					minDist.x = dist.x;
					index.x = j;
				}
				if ((dist.y > minDistance && dist.y < minDist.y) || index.y == -1)
				{
					minDist.y = dist.y;
					index.y = j;
				}
			}

			//выстраиваем маршрут
			if (index != new Vector2Int(-1, -1))
			{
				// The stored gaps are absolute values, so both routes are drawn whenever a
				// candidate was found; if both axes picked the same point, it is routed to twice.
				if (minDist.x >= 0)
				{
					FloatPointOnMap(from, keyPoints[index.x]);
					comingPoints[index.x].Add(i);
				}
				if (minDist.y >= 0)
				{
					FloatPointOnMap(from, keyPoints[index.y]);
					comingPoints[index.y].Add(i);
				}
			}
			usedPoints.Add(from);
		}
		// Key points are set last because FloatPointOnMap may skip a cell beside existing road and
		// does not mark the end of a vertical leg.
		for (int i = 0; i < keyPoints.Count; i++)
		{
			if (keyPoints[i].x < mapSize && keyPoints[i].y < mapSize)
			{
				map[keyPoints[i].x, keyPoints[i].y] = true;
			}
		}

		if (isClearMethodUse)
		{
			MapPostProcessing();
		}
		// InstantiateRoads fills roadMap, filledPoints, roadPartsObjects and potencialSpawnPoints,
		// which every later step reads.
		InstantiateRoads();
		GenerateBack();
		// SpawnCharacters removes its cells from this same list, so lootboxes, which get the list
		// next, never start on a character's cell.
		SpawnCharacters(potencialSpawnPoints);
		GenerateLootBoxes(potencialSpawnPoints);
		AddDumpers(filledPoints);
		GenerateMapFinish();
		yield return null;
	}

	public void InstantiateRoads()
	{
		// Fresh containers each run; only interior cells are visited because the border is never
		// road.
		roadMap = new SpriteRenderer[mapSize, mapSize];
		potencialSpawnPoints = new List<Vector2Int>();
		for (int x = 1; x < mapSize - 1; x++)
		{
			for (int y = 1; y < mapSize - 1; y++)
			{
				GameObject snapRoad = null;
				Vector2Int snapPoint = new Vector2Int(x, y);
				List<Vector2Int> cleaned = FindNeighbors(snapPoint);
				List<Vector2Int> uncleaned = FindNeighbors(snapPoint, true);

				if (map[x, y])
				{
					// Cells are laid out square, with both axes scaled by the sprite width.
					snapRoad = Instantiate(roadPrefab, new Vector3(x, y, 0) * roadRend.size.x, Quaternion.identity);
					snapRoad.transform.parent = mapParent;
					snapRoad.isStatic = true;
					SpriteRenderer snapRend = snapRoad.GetComponent<SpriteRenderer>();
					// Sprite and rotation follow the straight-neighbour count. Unrotated pieces
					// open upward: a dead end with its neighbour above gets 0 degrees, and one
					// with its neighbour to the left gets 90.
					if (uncleaned.Count == 1)
					{
						snapRend.sprite = roadsSpritePack.oneSided;
						if (map[x - 1, y])
						{
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 90);
						}
						else if (map[x + 1, y])
						{
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, -90);
						}
						else if (map[x, y - 1])
						{
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 180);
						}
						else if (map[x, y + 1])
						{
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 0);
						}
					}
					// Straight pieces get 0 for vertical and 90 for horizontal. A corner at 0
					// joins right and up, and each further +90 turns it counterclockwise (90 joins
					// left and up).
					if (uncleaned.Count == 2)
					{
						snapRend.sprite = roadsSpritePack.twoSided;
						if (map[x - 1, y] && map[x + 1, y])
						{
							snapRend.sprite = roadsSpritePack.twoSided;
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 90);
						}
						else if (map[x, y + 1] && map[x, y - 1])
						{
							snapRend.sprite = roadsSpritePack.twoSided;
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 0);
						}
						else if (map[x + 1, y] && map[x, y + 1])
						{
							snapRend.sprite = roadsSpritePack.corner;
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 0);
						}
						else if (map[x - 1, y] && map[x, y + 1])
						{
							snapRend.sprite = roadsSpritePack.corner;
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 90);
						}
						else if (map[x - 1, y] && map[x, y - 1])
						{
							snapRend.sprite = roadsSpritePack.corner;
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 180);
						}
						else if (map[x + 1, y] && map[x, y - 1])
						{
							snapRend.sprite = roadsSpritePack.corner;
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, -90);
						}
					}
					// A T at 0 degrees opens left, right and up; the rotation turns its closed
					// side toward the missing neighbour.
					if (uncleaned.Count == 3)
					{
						snapRend.sprite = roadsSpritePack.roadT;
						if (map[x + 1, y] && map[x - 1, y] && map[x, y + 1])
						{
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 0);
						}
						else if (map[x + 1, y] && map[x - 1, y] && map[x, y - 1])
						{
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 180);
						}
						else if (map[x + 1, y] && map[x, y + 1] && map[x, y - 1])
						{
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, -90);
						}
						else if (map[x - 1, y] && map[x, y + 1] && map[x, y - 1])
						{
							snapRoad.transform.rotation = Quaternion.Euler(0, 0, 90);
						}
					}
					if (uncleaned.Count == 4)
					{
						snapRend.sprite = roadsSpritePack.crossroad;
					}
					filledPoints.Add(new Vector2Int(x, y));
					roadPartsObjects.Add(snapRend);
					roadMap[x, y] = snapRend;
					// Dead ends are excluded from spawn points; cells with two or more straight
					// neighbours are included.
					if (FindNeighbors(snapPoint, true).Count >= 2)
					{
						potencialSpawnPoints.Add(snapPoint);
					}
				}
				// Debug view: empty cells get a red tile, and any tile with a Text child shows its
				// 8-neighbour count and GetNeighboursResultVector.
				if (isDebug)
				{
					if (!map[x, y])
					{
						snapRoad = Instantiate(roadPrefab, new Vector3(x, y, 0) * roadRend.size.x, Quaternion.identity);
						snapRoad.GetComponent<SpriteRenderer>().color = Color.red;
						snapRoad.transform.parent = mapParent;
					}

					Text childText;
					if ((childText = snapRoad.GetComponentInChildren<Text>()) != null)
					{
						snapRoad.GetComponentInChildren<Text>().text = cleaned.Count.ToString() + " \n" + GetNeighboursResultVector(new Vector2Int(x, y), cleaned);
					}
				}
			}
		}
	}

	/// <summary>
	/// Places a dumperPrefab copy on every dead end, turned toward its single road neighbour
	/// through BaseHelpScript.GetLookRotation with a -90 offset. Needs roadMap from
	/// InstantiateRoads; the parameter hides the field of the same name.
	/// </summary>
	public void AddDumpers(List<Vector2Int> filledPoints)
	{
		for (int i = 0; i < filledPoints.Count; i++)
		{
			List<Vector2Int> neighbours = FindNeighbors(filledPoints[i], true);
			if (neighbours.Count == 1)
			{
				var dumperSnap = Instantiate(dumperPrefab, roadMap[filledPoints[i].x, filledPoints[i].y].transform.position, Quaternion.identity, mapParent);
				dumperSnap.transform.rotation = BaseHelpScript.GetLookRotation(dumperSnap.transform.position, roadMap[neighbours[0].x, neighbours[0].y].transform.position, -90);
			}
		}
	}

	public List<Charackter> SpawnedCharackters
	{
		get { return spawnedCharackters; }
	}

	void SpawnCharacters(List<Vector2Int> spawnPoints)
	{
		Charackter playerChar = null;
		// Random draws come from this copy while removals go to the caller's list, so a taken cell
		// can be drawn again here and is then rejected by the distance test.
		var spawnPointsSnap = new List<Vector2Int>(spawnPoints);
		Debug.Log("spawnPoints.Count = " + spawnPointsSnap.Count);
		// enemiesCount is lowered permanently. It includes the player, since the first spawned
		// character becomes the player.
		if (spawnPointsSnap.Count < enemiesCount)
		{
			enemiesCount = spawnPointsSnap.Count;
		}
		for (int i = 0; i < enemiesCount; i++)
		{
			Vector2Int randomPoint;
			int iter = 0;
			while (true)
			{
				randomPoint = spawnPointsSnap[UnityEngine.Random.Range(0, spawnPointsSnap.Count)];
				iter++;
				if (iter > 1000)//так как мы уменьшаем количество врагов если не можем всех сгенерировать - цикл потенциально бесконечный
				{
					break;
				}
				bool isGood = true;
				for (int t = 0; t < spawnedCharackters.Count; t++)
				{
					// Distance is measured in cells from each spawned character's current
					// position. After 1000 draws, the last draw is kept even if it is too close.
					int dist = (int)(randomPoint - WorldToMapPos(spawnedCharackters[t].transform.position)).magnitude;
					if (dist < minDistanceBetweenCharackters)
					{
						isGood = false;
						break;
					}
				}
				if (isGood)
					break;
			}
			Charackter charackter = SpawnCharackter(randomPoint);
			if (playerChar == null && isGeneratePlayer)
			{
				playerChar = charackter;
				MakeCharackterPlayer(playerChar);
			}
			// Entry i of PlayersInGameList supplies the name, level and skin of the i-th
			// character, so that list needs at least enemiesCount entries.
			if (PlayersInGameList.instance != null && PlayersInGameList.instance.players.Count > 0)
			{
				charackter.playerName = PlayersInGameList.instance.players[spawnedCharackters.Count].playerName;
				charackter.level = PlayersInGameList.instance.players[spawnedCharackters.Count].level;
				charackter.GetComponent<ScinItem>().SetScin(ScinManager.Instance.FindScinByName(PlayersInGameList.instance.players[spawnedCharackters.Count].scinSet));
			}
			spawnedCharackters.Add(charackter);
			spawnPoints.Remove(randomPoint);
		}
		// BusTrooper receives this same list object, so later changes to it show there too.
		if (BusTrooper.instance != null)
		{
			BusTrooper.instance.troopers = spawnedCharackters;
		}
	}

	/// <summary>
	/// Places the character at z -1, in front of the road tiles at z 0, then lets
	/// SetCharackterPosOnMap set its facing; StartPos and StartRotation are read afterward, so they
	/// record the final placement.
	/// </summary>
	public Charackter SpawnCharackter(Vector2Int newPoint, Quaternion rotation = default(Quaternion))
	{

		Vector3 pos = roadMap[newPoint.x, newPoint.y].transform.position;
		Charackter snapChar = Instantiate(charackterPrefab, new Vector3(pos.x, pos.y, -1), rotation).GetComponent<Charackter>();
		SetCharackterPosOnMap(snapChar, newPoint);
		snapChar.StartPos = snapChar.transform.position;
		snapChar.StartRotation = snapChar.transform.rotation;
		return snapChar;
	}

	public void MakeCharackterPlayer(Charackter charObj)
	{
		charObj.TakeControl(FindObjectOfType<FollowCamScript>());
		gameManager.PlayerController = charObj;
	}

	/// <summary>
	/// Needs an interior road cell, because it reads the cells on both sides. Road to both left and
	/// right gives a horizontal facing, anything else a vertical one, each with a random sign. The
	/// character then turns to face the side with more straight road. Example: 1 cell ahead and 4
	/// behind give 0 against 3, so it turns 180 degrees.
	/// </summary>
	public void SetCharackterPosOnMap(Charackter charObj, Vector2Int newPoint)
	{
		Vector3 pos = roadMap[newPoint.x, newPoint.y].transform.position;
		charObj.transform.position = new Vector3(pos.x, pos.y, -1);
		if (map[newPoint.x - 1, newPoint.y] && map[newPoint.x + 1, newPoint.y])
		{
			charObj.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 2) == 0 ? -90 : 90);
			charObj.SetMoveDir(Charackter.MoveDirection.horizontal);
		}
		else
		{
			charObj.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 2) == 0 ? 0 : 180);
		}
		Vector3 normalizedSnap = charObj.transform.up.normalized;
		Vector2Int dir = new Vector2Int((int)normalizedSnap.x, (int)normalizedSnap.y);
		if (GetForwardDistance(newPoint, dir, 100) < GetForwardDistance(newPoint, dir * -1, 100))
		{
			charObj.transform.Rotate(Vector3.forward, 180);
		}
	}

	/// <summary>
	/// Generation started in Awake finishes inside StartCoroutine, so isMapGenerated is already
	/// true here and the first enable restarts the spawner GenerateLootBoxes just began. Later
	/// enables restart it after deactivation has stopped the object's coroutines.
	/// </summary>
	private void OnEnable()
	{
		if (isMapGenerated)
		{
			if (spawnLootboxesCoroutine != null)
			{
				StopCoroutine(spawnLootboxesCoroutine);
			}
			spawnLootboxesCoroutine = StartCoroutine("SpawnLootboxCoruetine", potencialSpawnPoints);
		}
	}

	public List<LootboxScript> SpawnedLootboxes
	{
		get { return spawnedLootboxes; }
	}

	/// <summary>
	/// lootboxCount is capped at the number of spawn points; the spawner receives spawnPoints
	/// itself, not the copy.
	/// </summary>
	public void GenerateLootBoxes(List<Vector2Int> spawnPoints)
	{
		var spawnPointsSnap = new List<Vector2Int>(spawnPoints);
		if (spawnPointsSnap.Count < lootboxCount)
		{
			lootboxCount = spawnPointsSnap.Count;
		}
		if (spawnLootboxesCoroutine != null)
		{
			StopCoroutine(spawnLootboxesCoroutine);
		}
		spawnLootboxesCoroutine = StartCoroutine("SpawnLootboxCoruetine", spawnPoints);
	}

	/// <summary>
	/// The per-type counter is incremented here and decremented by RemoveSpawnedLootBox. With
	/// isRotate, the box lines up with the road like a character: horizontal if there is road to
	/// both the left and right, otherwise vertical, with a random sign.
	/// </summary>
	public LootboxScript SpawnLootBox(int typeIndex, Vector2Int newPoint)
	{
		Vector3 pos = roadMap[newPoint.x, newPoint.y].transform.position;
		spawnedLootboxesTypesCount[typeIndex]++;
		LootboxScript snapLoot = Instantiate(
			lootboxPrefab[typeIndex],
			new Vector3(pos.x, pos.y, -1),
			Quaternion.identity).GetComponent<LootboxScript>();
		if (snapLoot.isRotate)
		{
			if (map[newPoint.x - 1, newPoint.y] && map[newPoint.x + 1, newPoint.y])
			{
				snapLoot.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 2) == 0 ? -90 : 90);
			}
			else
			{
				snapLoot.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 2) == 0 ? 0 : 180);
			}
		}
		spawnedLootboxes.Add(snapLoot);
		return snapLoot;
	}

	/// <summary>
	/// Maps the box back to a prefab index by its type field: the last match wins, and index 0 is
	/// used if none matches. Removing it from spawnedLootboxes frees a slot for the spawner.
	/// </summary>
	public void RemoveSpawnedLootBox(LootboxScript lootbox)
	{
		int type = 0;
		for (int j = 0; j < lootboxPrefab.Length; j++)
		{
			if (lootboxPrefab[j].type == lootbox.type)
			{
				type = j;
			}
		}
		spawnedLootboxesTypesCount[type]--;

		spawnedLootboxes.Remove(lootbox);
	}

	/// <summary>
	/// Loops for as long as it runs. Every spawnFrequency seconds, if fewer than lootboxCount boxes
	/// exist, it picks a free cell and a weighted random type and spawns one box.
	/// </summary>
	IEnumerator SpawnLootboxCoruetine(System.Object potentialSpawnPointsObject)
	{
		var potentialSpawnPoints = (List<Vector2Int>)potentialSpawnPointsObject;
		while (true)
		{
			yield return new WaitForSeconds(spawnFrequency);
			// Nothing spawns in the tutorial until its movement part is finished.
			if (TutorialScript.instance.isTutorial && !TutorialScript.instance.MovementTutorialFinish)
			{
				continue;
			}
			if (spawnedLootboxes.Count < lootboxCount)
			{
				Vector2Int newPos = potentialSpawnPoints[UnityEngine.Random.Range(0, potentialSpawnPoints.Count)];
				while (true)
				{
					// Busy cells are rebuilt on each attempt from the live lootbox positions.
					List<Vector2Int> busyPoints = new List<Vector2Int>();
					for (int i = 0; i < spawnedLootboxes.Count; i++)
					{
						busyPoints.Add(WorldToMapPos(spawnedLootboxes[i].transform.position));
					}

					newPos = potentialSpawnPoints[UnityEngine.Random.Range(0, potentialSpawnPoints.Count)];
					// An occupied cell is retried at once. A cell closer than 2 to any box waits a
					// frame before retrying. Diagonal neighbours, at about 1.41, count as too
					// close, while a gap of exactly 2 is allowed.
					if (busyPoints.Contains(newPos))
					{
						continue;
					}
					bool isGood = true;
					for (int i = 0; i < busyPoints.Count; i++)
					{
						if ((busyPoints[i] - newPos).magnitude < 2)
						{
							isGood = false;
						}
					}
					if (isGood)
						break;
					yield return null;
				}
				//спавним лутбокс \/
				float bigRand = 0;
				// Weighted pick: each type owns a slice of [0, total) as wide as its appearChance.
				// Example: chances 1 and 3 give [0,1) and [1,4), so a roll of 2.5 picks type 1.
				// Index 0 is the fallback when the roll falls in no slice.
				List<Vector2> ranges = new List<Vector2>();
				for (int i = 0; i < lootboxPrefab.Length; i++)
				{
					ranges.Add(new Vector2(bigRand, bigRand + lootboxPrefab[i].appearChance));
					bigRand += lootboxPrefab[i].appearChance;
				}
				float rand = UnityEngine.Random.Range(0f, bigRand);
				int index = 0;
				for (int i = 0; i < ranges.Count; i++)
				{
					if (rand >= ranges[i].x)
					{
						if (rand < ranges[i].y)
						{
							index = i;
							break;
						}
					}
				}

				SpawnLootBox(index, newPos);
			}
		}
	}
	#region Post Processing
	/// <summary>
	/// Works on the bool map before any tiles exist, in three stages: optional cutting of long
	/// straight runs, repeated removal of cells in thick or stray road patterns, and reduction to a
	/// single 4-connected network.
	/// </summary>
	public void MapPostProcessing()
	{
		if (isCutLongRoad)
		{
			int counter = 0;
			// Column pass: counter is the length of the current road run along v, reset at empty
			// cells and at junctions.
			for (int h = 1; h < mapSize - 1; h++)
			{
				counter = 0;
				for (int v = 1; v < mapSize - 1; v++)
				{
					if (map[h, v])
					{
						counter++;
					}
					// A cell with more than two straight neighbours is a junction, so runs are
					// measured only between junctions.
					if (FindNeighbors(new Vector2Int(h, v), true).Count > 2)
					{
						counter = 0;
					}
					if (!map[h, v] || counter >= maxRoadLength)
					{
						if (counter >= maxRoadLength)
						{
							// Clears the run's middle cell plus a gap of random length around it.
							// Example: maxRoadLength 5, cutLength 3, cutLengthRandomizer 1: the
							// count reaches 5 at v, so v-2 is cleared; the gap length is 0 to 2,
							// and a length of 2 also clears v-3.
							map[h, v - counter / 2] = false;
							int snapCutLength = (int)UnityEngine.Random.Range((1f - cutLengthRandomizer) * cutLength, cutLength);
							for (int r = -snapCutLength / 2; r < snapCutLength / 2; r++)
							{
								map[h, v - counter / 2 + r] = false;
							}
						}
						counter = 0;
					}
				}
			}

			// Row pass: the same rule applied along h.
			counter = 0;
			for (int v = 1; v < mapSize - 1; v++)
			{
				counter = 0;
				for (int h = 1; h < mapSize - 1; h++)
				{
					if (map[h, v])
					{
						counter++;
					}
					if (FindNeighbors(new Vector2Int(h, v), true).Count > 2)
					{
						counter = 0;
					}
					if (!map[h, v] || counter >= maxRoadLength)
					{
						if (counter >= maxRoadLength)
						{
							map[h - counter / 2, v] = false;
							int snapCutLength = (int)UnityEngine.Random.Range((1f - cutLengthRandomizer) * cutLength, cutLength);
							for (int r = -snapCutLength / 2; r < snapCutLength / 2; r++)
							{
								map[h - counter / 2 + r, v] = false;
							}
						}
						counter = 0;
					}
				}
			}
		}

		// Repeats until a full scan removes nothing. After each removal, x and y are set to 0 and
		// the inner loop breaks, so x++ restarts the scan at the first interior cell. cleaned
		// holds the 8-neighbours, uncleaned the straight ones, and neighboursResult sums the
		// offsets from each 8-neighbour to the cell.
		while (true)
		{
			bool changed = false;
			for (int x = 1; x < mapSize - 1; x++)
			{
				for (int y = 1; y < mapSize - 1; y++)
				{
					if (map[x, y])
					{
						List<Vector2Int> cleaned = FindNeighbors(new Vector2Int(x, y));
						List<Vector2Int> uncleaned = FindNeighbors(new Vector2Int(x, y), true);
						Vector2Int neighboursResult = GetNeighboursResultVector(new Vector2Int(x, y), cleaned);
						// A cell with no straight neighbour is cut off.
						if (uncleaned.Count == 0)
						{
							map[x, y] = false;
							changed = true;
							x = 0; y = 0;
							break;
						}
						// Removes cells whose three 8-neighbours lie together on one side, e.g.
						// the three cells to the left give (3,0). Also removes cells with one
						// straight neighbour whose offsets sum to 1 on one axis and 0 on the
						// other.
						if (cleaned.Count == 3)
						{
							if ((Mathf.Abs(neighboursResult.x) == cleaned.Count || (Mathf.Abs(neighboursResult.x) == 1 && uncleaned.Count == 1)) && neighboursResult.y == 0
							|| (neighboursResult.x == 0 && (Mathf.Abs(neighboursResult.y) == cleaned.Count || Mathf.Abs(neighboursResult.y) == 1 && uncleaned.Count == 1)))
							{
								map[x, y] = false;
								changed = true;
								x = 0; y = 0;
								break;
							}
						}
						// A sum of 4 over both axes, e.g. left, lower-left and below giving (2,2),
						// is the corner of a 2x2 block.
						if (Mathf.Abs(neighboursResult.x) + Mathf.Abs(neighboursResult.y) == 4)
						{
							map[x, y] = false;
							changed = true;
							x = 0; y = 0;
							break;
						}
						// Seven 8-neighbours summing to a unit vector means only one straight
						// neighbour is missing; a missing diagonal gives (±1,±1) and the cell is
						// kept.
						if (cleaned.Count == 7)
						{
							if ((Mathf.Abs(neighboursResult.x) == 1 && Mathf.Abs(neighboursResult.y) == 0) ||
							(Mathf.Abs(neighboursResult.x) == 0 && Mathf.Abs(neighboursResult.y) == 1))
							{
								map[x, y] = false;
								changed = true;
								x = 0; y = 0;
								break;
							}
						}
						// Two 8-neighbours summing to a unit vector, e.g. left and upper-right
						// giving (0,-1).
						if (cleaned.Count == 2)
						{
							Vector2Int tempPoint = new Vector2Int(Mathf.Abs(neighboursResult.x), Mathf.Abs(neighboursResult.y));
							if (tempPoint == new Vector2Int(1, 0) || tempPoint == new Vector2Int(0, 1))
							{
								map[x, y] = false;
								changed = true;
								x = 0; y = 0;
								break;
							}
						}
						// These two rules drop cells joined by a single straight neighbour but
						// crowded by diagonal ones.
						if (cleaned.Count >= 4 && uncleaned.Count == 1)
						{
							map[x, y] = false;
							changed = true;
							x = 0; y = 0;
							break;
						}
						if (cleaned.Count == 2 && uncleaned.Count == 1)
						{
							map[x, y] = false;
							changed = true;
							x = 0; y = 0;
							break;
						}
					}
				}
			}
			if (!changed)
			{
				break;
			}
		}

		// Keeps one 4-connected network. It floods from the first road cell found (lowest x, then
		// lowest y) and compares the flood with the total road count. Needs at least one road cell
		// to seed the flood.
		while (true)
		{
			int countMap = 0;
			Vector2Int checkpoint = Vector2Int.one * -1;
			for (int x = 0; x < mapSize; x++)
			{
				for (int y = 0; y < mapSize; y++)
				{
					if (map[x, y])
					{
						countMap++;
						if (checkpoint == Vector2Int.one * -1)
						{
							checkpoint = new Vector2Int(x, y);
						}
					}
				}
			}
			List<Vector2Int> selectedPixels = SelectPixels(checkpoint);
			Debug.Log("Selected pixels " + selectedPixels.Count);
			bool changed = false;
			if (selectedPixels.Count < countMap)
			{
				changed = true;
				for (int x = 0; x < mapSize; x++)
				{
					for (int y = 0; y < mapSize; y++)
					{
						if (map[x, y])
						{
							// A flood holding under half the cells is removed; otherwise every
							// cell outside it is. Example: with 30 cells, a flood of 10 removes
							// those 10 and the loop repeats; a flood of 20 removes the other 10,
							// and the next pass finds one network and stops.
							if ((selectedPixels.Count < countMap / 2 && selectedPixels.Contains(new Vector2Int(x, y))) ||
							(selectedPixels.Count >= countMap / 2 && !selectedPixels.Contains(new Vector2Int(x, y))))
							{
								map[x, y] = false;
							}
						}
					}
				}
			}
			if (!changed)
			{
				break;
			}
		}
	}
	/// <summary>
	/// Editor callback keeping cutLength between 0 and maxRoadLength / 2; e.g. maxRoadLength 5
	/// allows at most 2.
	/// </summary>
	private void OnValidate()
	{
		if (cutLength > maxRoadLength / 2)
		{
			cutLength = maxRoadLength / 2;
		}
		if (cutLength < 0)
		{
			cutLength = 0;
		}
	}

	#endregion
	#region Common functions
	/// <summary>
	/// With no mapParent this returns before removing anything, characters and lootboxes included.
	/// </summary>
	public void ClearMap()
	{
		if (mapParent == null)
		{
			return;
		}
		for (int i = 0; i < spawnedCharackters.Count; i++)
		{
			if (spawnedCharackters[i] != null)
			{
				Destroy(spawnedCharackters[i].gameObject);
			}
		}
		spawnedCharackters.Clear();
		for (int i = 0; i < spawnedLootboxes.Count; i++)
		{
			if (spawnedLootboxes[i] != null)
			{
				Destroy(spawnedLootboxes[i].gameObject);
			}
		}
		spawnedLootboxes.Clear();
		// Children are destroyed from the last index down, so DestroyImmediate, which removes a
		// child at once, does not shift the ones still to visit. Application.isEditor is also true
		// in Play mode inside the editor.
		for (int i = mapParent.childCount - 1; i >= 0; i--)
		{
			if (Application.isEditor)
			{
				DestroyImmediate(mapParent.GetChild(i).gameObject);
				continue;
			}
			Destroy(mapParent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Returns the number of road cells straight ahead of pos along dir, minus one and never below
	/// 0; a zero dir returns 0. Example: two road cells then an empty one take 3 steps, and 3 - 2 =
	/// 1.
	/// </summary>
	public int GetForwardDistance(Vector2Int pos, Vector2Int dir, int maxDistance)
	{
		if (dir == Vector2Int.zero)
		{
			return 0;
		}
		int counter = 0;
		while ((counter - 2) < maxDistance && counter < mapSize)
		{
			pos += dir;
			counter++;
			// The cell is read before the border test, so the walk relies on road never touching
			// the array edge.
			if (!map[pos.x, pos.y] || pos.x < 1 || pos.y < 1 || pos.x > mapSize - 1 || pos.y > mapSize - 1)
			{
				break;
			}
		}
		counter -= 2;
		return Mathf.Clamp(counter, 0, counter);
	}

	/// <summary>
	/// Any cell, border included; Unity's int Range excludes the maximum.
	/// </summary>
	public Vector2Int GetRandomMapPoint(int sizeX, int sizeY)
	{
		return new Vector2Int(UnityEngine.Random.Range(0, sizeX), UnityEngine.Random.Range(0, sizeY));
	}

	/// <summary>
	/// Draws an L-shaped road: along x until x matches moveTo, then along y. Both ends must lie in
	/// 1..mapSize-2, because every cell on the way reads its neighbours on both sides.
	/// </summary>
	public void FloatPointOnMap(Vector2Int moveFrom, Vector2Int moveTo)
	{
		Vector2Int checkPoint = moveFrom;
		do
		{
			bool currentAxisIsX = checkPoint.x != moveTo.x;
			// A cell is marked only if no road runs beside it across the direction of travel,
			// which keeps a new road from lying alongside an old one as a double-width strip.
			if ((currentAxisIsX && !map[checkPoint.x, checkPoint.y + 1] && !map[checkPoint.x, checkPoint.y - 1]) ||
				(!currentAxisIsX && !map[checkPoint.x + 1, checkPoint.y] && !map[checkPoint.x - 1, checkPoint.y]))
			{
				map[checkPoint.x, checkPoint.y] = true;
			}

			if (checkPoint.x < moveTo.x)
			{
				checkPoint += new Vector2Int(1, 0);
			}
			else if (checkPoint.x > moveTo.x)
			{
				checkPoint += new Vector2Int(-1, 0);
			}
			else if (checkPoint.y < moveTo.y)
			{
				checkPoint += new Vector2Int(0, 1);
			}
			else if (checkPoint.y > moveTo.y)
			{
				checkPoint += new Vector2Int(0, -1);
			}
			// True only on the step that brings x level with moveTo, so the turning cell is always
			// marked and the two legs stay joined even where the side test skipped cells. The last
			// cell of a vertical leg is left to the caller.
			if ((currentAxisIsX != !(checkPoint.x == moveTo.x)))
			{
				map[checkPoint.x, checkPoint.y] = true;
			}
		} while (checkPoint != moveTo);
	}

	/// <summary>
	/// Sums point - neighbour over the list, so balanced neighbours cancel: left and right give
	/// (0,0), left alone gives (1,0), and the three left-hand cells give (3,0). MapPostProcessing
	/// reads this shape to spot thick or stray road.
	/// </summary>
	public Vector2Int GetNeighboursResultVector(Vector2Int point, List<Vector2Int> neighbours)
	{
		Vector2Int res = Vector2Int.zero;
		for (int i = 0; i < neighbours.Count; i++)
		{
			res += point - neighbours[i];
		}
		return res;
	}

	/// <summary>
	/// onlyAlign limits the result to the 4 straight neighbours. Otherwise diagonals are added, up
	/// to 8. state picks road (true) or empty cells.
	/// </summary>
	public List<Vector2Int> FindNeighbors(Vector2Int pos, bool onlyAlign = false, bool state = true)
	{
		// Out-of-range cells are skipped, so border cells can be queried; straight neighbours come
		// first, in the order right, left, up, down.
		List<Vector2Int> neighboursList = new List<Vector2Int>();
		if (pos.x + 1 < mapSize)
		{
			if (map[pos.x + 1, pos.y] == state)
			{
				neighboursList.Add(new Vector2Int(pos.x + 1, pos.y));
			}
		}
		if (pos.x - 1 >= 0)
		{
			if (map[pos.x - 1, pos.y] == state)
			{
				neighboursList.Add(new Vector2Int(pos.x - 1, pos.y));
			}
		}
		if (pos.y + 1 < mapSize)
		{
			if (map[pos.x, pos.y + 1] == state)
			{
				neighboursList.Add(new Vector2Int(pos.x, pos.y + 1));
			}
		}
		if (pos.y - 1 >= 0)
		{
			if (map[pos.x, pos.y - 1] == state)
			{
				neighboursList.Add(new Vector2Int(pos.x, pos.y - 1));
			}
		}
		if (!onlyAlign)
		{
			if (pos.x - 1 >= 0 && pos.y - 1 >= 0)
			{
				if (map[pos.x - 1, pos.y - 1] == state)
				{
					neighboursList.Add(new Vector2Int(pos.x - 1, pos.y - 1));
				}
			}
			if (pos.x - 1 >= 0 && pos.y + 1 < mapSize)
			{
				if (map[pos.x - 1, pos.y + 1] == state)
				{
					neighboursList.Add(new Vector2Int(pos.x - 1, pos.y + 1));
				}
			}
			if (pos.x + 1 < mapSize && pos.y - 1 >= 0)
			{
				if (map[pos.x + 1, pos.y - 1] == state)
				{
					neighboursList.Add(new Vector2Int(pos.x + 1, pos.y - 1));
				}
			}
			if (pos.x + 1 < mapSize && pos.y + 1 < mapSize)
			{
				if (map[pos.x + 1, pos.y + 1] == state)
				{
					neighboursList.Add(new Vector2Int(pos.x + 1, pos.y + 1));
				}
			}
		}
		return neighboursList;
	}

	/// <summary>
	/// Returns the 4-connected region of cells equal to state that contains pos, or an empty list
	/// if pos itself does not match.
	/// </summary>
	public List<Vector2Int> SelectPixels(Vector2Int pos, bool state = true)
	{
		List<Vector2Int> selected = new List<Vector2Int>();
		SelectRecoursevly(pos, state, ref selected);
		return selected;
	}

	/// <summary>
	/// Depth-first flood fill; recursion depth can reach the size of the region, and each Contains
	/// check scans the list.
	/// </summary>
	public void SelectRecoursevly(Vector2Int pos, bool state, ref List<Vector2Int> selected)
	{
		if (map[pos.x, pos.y] == state)
		{
			List<Vector2Int> neigh = FindNeighbors(pos, true, state);
			selected.Add(pos);
			for (int d = 0; d < neigh.Count; d++)
			{
				if (map[neigh[d].x, neigh[d].y] == state && !selected.Contains(neigh[d]))
				{
					SelectRecoursevly(neigh[d], state, ref selected);
				}
			}
		}
	}

	/// <summary>
	/// Adds half a tile before dividing, so a position maps to the nearest cell center, with tiles
	/// centered on multiples of the tile size. Example: with a tile of 1, x 2.4 gives 2 and x 2.6
	/// gives 3. With clamp, the result is held in 1..mapSize-1 and outOfMap reports whether
	/// clamping changed it.
	/// </summary>
	public Vector2Int WorldToMapPos(UnityEngine.Vector3 position, bool clamp, out bool outOfMap)
	{
		outOfMap = false;
		Vector2Int mapPos = new Vector2Int((int)((position.x + roadRend.bounds.size.x / 2) / roadRend.bounds.size.x), (int)((position.y + roadRend.bounds.size.y / 2) / roadRend.bounds.size.y));
		if (clamp)
		{
			Vector2Int cache = mapPos;
			mapPos.Clamp(Vector2Int.one, Vector2Int.one * (mapSize - 1));
			if (mapPos != cache)
			{
				outOfMap = true;
			}
		}
		return mapPos;
	}
	/// <summary>
	/// Clamps by default and discards the out-of-map flag.
	/// </summary>
	public Vector2Int WorldToMapPos(UnityEngine.Vector3 position, bool clamp = true)
	{
		bool outOfMapSnap;
		return WorldToMapPos(position, clamp, out outOfMapSnap);
	}

	/// <summary>
	/// The world center of a cell; the inverse of WorldToMapPos for in-range cells.
	/// </summary>
	public UnityEngine.Vector3 PosToWorld(UnityEngine.Vector2Int mapPos, float z = 0)
	{
		return new Vector3(roadRend.bounds.size.x * mapPos.x, roadRend.bounds.size.y * mapPos.y, z);
	}

	/// <summary>
	/// Keeps the coordinate along the move axis and snaps the other to the cell's line, e.g.
	/// horizontal keeps x and sets y to mapPos.y times the tile height.
	/// </summary>
	public UnityEngine.Vector3 MapToRightPos(UnityEngine.Vector2Int mapPos, UnityEngine.Vector3 currentPos, Charackter.MoveDirection dir)
	{
		return new Vector3(dir == Charackter.MoveDirection.horizontal ? currentPos.x : roadRend.bounds.size.x * mapPos.x, dir == Charackter.MoveDirection.vertical ? currentPos.y : roadRend.bounds.size.y * mapPos.y, currentPos.z);
	}

	/// <summary>
	/// Receives the path found, or an empty list when none was found.
	/// </summary>
	public delegate void InvokeFunc(List<Vector2Int> foundedPath);

	/// <summary>
	/// Searches road cells for a short path from startPoint to endPoint; invokeFunc, if given,
	/// receives it, or an empty list when endPoint is unreachable.
	/// </summary>
	public IEnumerator FindPathCoruetine(Vector2Int startPoint, Vector2Int endPoint, Vector2Int lastPos, InvokeFunc invokeFunc = null)
	{
		List<Vector2Int> passedPoints = new List<Vector2Int>();
		List<Vector2Int> closestPath = new List<Vector2Int>();
		count = 0;
		// lastPos is marked as passed before the search so the first step never goes straight back
		// the way the caller came. closestPath then starts with lastPos too.
		passedPoints.Add(lastPos);
		yield return StartCoroutine(FindPathRecursive(startPoint, endPoint, passedPoints, closestPath, startPoint));
		if (invokeFunc != null)
		{
			invokeFunc(closestPath);
		}
	}

	/// <summary>
	/// Depth-first search with backtracking: passedPoints is the current path, extended on entry
	/// and shrunk on exit, and closestPath keeps the shortest complete path seen.
	/// </summary>
	IEnumerator FindPathRecursive(Vector2Int curPoint, Vector2Int target, List<Vector2Int> passedPoints, List<Vector2Int> closestPath, Vector2Int from)
	{
		//метод противостоящий бесконечным циклам
		if (closestPath.Count > 0)
		{
			// Once a path is known, a branch already longer than it cannot win and is dropped;
			// branches of equal length go on.
			if (passedPoints.Count > closestPath.Count)
			{
				yield break;
			}
		}
		passedPoints.Add(curPoint);
		if (curPoint != target)
		{
			List<Vector2Int> checkPoints = FindNeighbors(curPoint, true);
			//сразу ищем соседей
			checkPoints.Sort((Vector2Int x, Vector2Int y) =>
			{
				// Neighbours nearer the target in straight-line distance are tried first, so the
				// search heads toward the target before wandering.
				if ((target - x).magnitude < (target - y).magnitude)
				{
					return -1;
				}
				return 1;
			});
			for (int i = 0; i < checkPoints.Count; i++)
			{
				if (!passedPoints.Contains(checkPoints[i]))
				{
					yield return StartCoroutine(FindPathRecursive(checkPoints[i], target, passedPoints, closestPath, curPoint));
				}
			}
		}
		else
		{
			// A complete path replaces the stored one only when it is strictly shorter.
			if (passedPoints.Count < closestPath.Count || closestPath.Count == 0)
			{
				closestPath.Clear();
				closestPath.AddRange(passedPoints);
			}
		}

		passedPoints.Remove(curPoint);
	}
	#endregion
}
