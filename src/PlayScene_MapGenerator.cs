/*
 * Builds one stage map on a TilemapGroup by repeatedly dropping randomly chosen map pieces down
 * block columns, much like falling blocks, and keeping the best-scoring landing spot each time.
 * Init sizes the grid and triggers the whole build through MakeMap. MakeMap relies on the drop and
 * collision checks, the scoring helpers, and SetMapPiece and DeleteMapPiece for trial placements.
 * The checks and scoring helpers all share the current trial position held in m_iNowXIndex and
 * m_iNowYIndex. Once no piece fits, leftover empty blocks are filled, border walls and the entry
 * and exit openings are drawn, the start and end tile objects are located, and every layer's mesh
 * is rebuilt.
 */
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;
using System.Collections.Generic;

public class PlayScene_MapGenerator : MonoBehaviour
{	
	/// <summary>
	/// One candidate landing spot for the current piece: its cell position and the weighted score
	/// GetScore gave it.
	/// </summary>
	private class PosScoreInfo
	{
		public float m_iScore; 
		public int m_iXPos; 
		public int m_iYPos;			
	}
	
	/// <summary>
	/// None matches no case in StartWallMake or EndWallMake, so no opening piece is placed, and
	/// EdgeWallMake then walls that side without a gap.
	/// </summary>
	public enum Direction {Top, Bottom, Left, Right, None};
	
	/// <summary>
	/// Tile data value the code compares against to decide a cell holds no tile; DeleteMapPiece
	/// also writes it to clear cells.
	/// </summary>
	public static uint EMPTY_BLOCK = 0xFFFFFFFF;	
	
	/// <summary>
	/// Cell position of the piece being tested; CruchCheck moves it, and the scoring helpers read
	/// it, so it must hold the trial spot while GetScore runs.
	/// </summary>
	private int m_iNowXIndex;
	private int m_iNowYIndex;
	/// <summary>
	/// Candidate spots for the current piece only; cleared at the start of every pass of MakeMap's
	/// loop.
	/// </summary>
	private List<PosScoreInfo> m_lScoreInfo = new List<PosScoreInfo> ();
	/// <summary>
	/// Pieces still to be tried once a random piece found no spot; MakeMap ends when this runs out.
	/// </summary>
	private List<TilemapGroup> m_lEndCheckMapPieceList;
	
	/// <summary>
	/// Map size in blocks, taken from the stage data.
	/// </summary>
	private int m_iMapWidthSize = 0;	
	private int m_iMapHeightSize = 0;	
	/// <summary>
	/// Cells per block side; every position used by the checks steps in multiples of this.
	/// </summary>
	private int m_iOneBlockSize = 6;	
	/// <summary>
	/// Map size in cells, computed as blocks times m_iOneBlockSize.
	/// </summary>
	[HideInInspector]
	public int m_iMapWidthSellSzie;
	[HideInInspector]
	public int m_iMapHeightSellSize;

	/// <summary>
	/// Layer 0 holds the block tiles that every check and score reads; layer 1 is searched for the
	/// start and end objects.
	/// </summary>
	[HideInInspector]
	public TilemapGroup m_pMap;
	private StageManager.StageData m_pData;
	
	/// <summary>
	/// Filler piece stamped on each block still empty after placement ends.
	/// </summary>
	public TilemapGroup m_pEmpty;

	/// <summary>
	/// Wall pieces for each edge; one is picked at random for every edge cell, so each list needs
	/// at least one entry.
	/// </summary>
	public List<TilemapGroup> m_lEdgeBottomWall;
	public List<TilemapGroup> m_lEdgeLeftWall;
	public List<TilemapGroup> m_lEdgeRightWall;
	public List<TilemapGroup> m_lEdgeTopWall;
	public TilemapGroup m_pEdgeBottomLeftWall;
	public TilemapGroup m_pEdgeBottomRightWall;
	public TilemapGroup m_pEdgeTopLeftWall;
	public TilemapGroup m_pEdgeTopRightWall;

	/// <summary>
	/// Opening pieces for the exit side, placed by EndWallMake.
	/// </summary>
	public TilemapGroup m_pNextLockBottomTile;
	public TilemapGroup m_pNextLockLeftTile;
	public TilemapGroup m_pNextLockRightTile;
	public TilemapGroup m_pNextLockTopTile;

	/// <summary>
	/// Opening pieces for the entry side, placed by StartWallMake.
	/// </summary>
	public TilemapGroup m_pPrevBottomTile;
	public TilemapGroup m_pPrevLeftTile;
	public TilemapGroup m_pPrevRightTile;
	public TilemapGroup m_pPrevTopTile;	
	
	/// <summary>
	/// Both edge directions are read inside MakeMap, so they must be set before Init is called.
	/// </summary>
	[HideInInspector]
	public Direction m_ePrevEdgePos;
	[HideInInspector]
	public Direction m_eNextEdgePos;
	
	private int m_iNum;
	/// <summary>
	/// Chooses whether the end tile is shown locked and solid or open and passable.
	/// </summary>
	public bool m_isLock;
	
	/// <summary>
	/// Filled in at the end of MakeMap from the children of layer 1; stays null if no such object
	/// is found.
	/// </summary>
	[HideInInspector]
	public StartTileObj m_pStartTile;
	[HideInInspector]
	public EndTileObj m_pEndTile;
	
	public int GetNum()
	{
		return m_iNum;
	}
	
	/// <summary>
	/// Must run after m_ePrevEdgePos and m_eNextEdgePos are set, because it builds the whole map
	/// right away.
	/// </summary>
	public void Init (StageManager.StageData data, int num, bool isLock = false)
	{
		m_pMap = GetComponent<TilemapGroup>();
		m_pData = data;
		m_iNum = num;
		m_isLock = isLock;
		
		m_iMapWidthSize = data.m_iSizeX;
		m_iMapHeightSize = data.m_iSizeY;
		// For example, 3 blocks times 6 gives a width of 18 cells.
		m_iMapWidthSellSzie = m_iMapWidthSize * m_iOneBlockSize;
		m_iMapHeightSellSize = m_iMapHeightSize * m_iOneBlockSize;

		ClearMap();
		MakeMap();
	}
	
	/// <summary>
	/// Empties every layer of the map group before a new build.
	/// </summary>
	private void ClearMap()
	{
		for (int i = 0; i < m_pMap.Tilemaps.Count; ++i)
		{
			for (int j = 0; j < m_iMapWidthSellSzie; ++j)
			{
				for (int k = 0; k < m_iMapHeightSellSize; ++k)
				{
					m_pMap.Tilemaps[i].ClearMap();
				}
			}
		}					
	}
	
	/// <summary>
	/// Places the entry opening centred on its edge, starting one cell left of, or below, the
	/// centre cell.
	/// </summary>
	private void StartWallMake()
	{
		// Half the cell size, truncated: 18 cells gives 9, so the opening starts at cell 8.
		int iWidthCenterIndex = (int)(m_iMapWidthSellSzie * 0.5f);
		int iHeightCenterIndex = (int)(m_iMapHeightSellSize * 0.5f);	
		
		switch (m_ePrevEdgePos)
		{
			case Direction.Top:
				SetMapPiece(m_pPrevTopTile, iWidthCenterIndex - 1, m_iMapHeightSellSize);
				break;
			case Direction.Bottom:
				// Starts at row -2, one row below the bottom wall row at -1.
				SetMapPiece(m_pPrevBottomTile, iWidthCenterIndex - 1, -2);
				break;
			case Direction.Left:
				SetMapPiece(m_pPrevLeftTile, -2, iHeightCenterIndex - 1);
				break;
			case Direction.Right:
				SetMapPiece(m_pPrevRightTile, m_iMapWidthSellSzie, iHeightCenterIndex - 1);
				break;
		}		
	}
	
	/// <summary>
	/// Same placement as StartWallMake, but for the exit side, using the lock piece set.
	/// </summary>
	private void EndWallMake()
	{
		int iWidthCenterIndex = (int)(m_iMapWidthSellSzie * 0.5f);
		int iHeightCenterIndex = (int)(m_iMapHeightSellSize * 0.5f);	
		
		switch (m_eNextEdgePos)
		{
			case Direction.Top:
				SetMapPiece(m_pNextLockTopTile, iWidthCenterIndex - 1, m_iMapHeightSellSize);
				break;
			case Direction.Bottom:
				SetMapPiece(m_pNextLockBottomTile, iWidthCenterIndex - 1, -2);
				break;
			case Direction.Left:
				SetMapPiece(m_pNextLockLeftTile, -2, iHeightCenterIndex - 1);
				break;
			case Direction.Right:
				SetMapPiece(m_pNextLockRightTile, m_iMapWidthSellSzie, iHeightCenterIndex - 1);
				break;
		}
	}
	
	/// <summary>
	/// Draws walls one cell outside the map on all four sides, plus the four corners, leaving a
	/// two-cell gap at the centre of any side used by the entry or exit.
	/// </summary>
	private void EdgeWallMake()
	{
		int iWidthCenterIndex = (int)(m_iMapWidthSellSzie * 0.5f);
		int iHeightCenterIndex = (int)(m_iMapHeightSellSize * 0.5f);		
		
        // The two loops skip cells center-1 and center: with 18 cells and a centre of 9, walls
        // cover 0..7 and 10..17, leaving 8 and 9 for the opening piece.
        if (m_eNextEdgePos == Direction.Top || m_ePrevEdgePos == Direction.Top)
        {
		    for (int i = 0; i < iWidthCenterIndex - 1; ++i)
		    {
				// The integer Random.Range excludes its upper bound, so any list index may be
				// chosen.
				SetMapPiece(m_lEdgeTopWall[Random.Range(0, m_lEdgeTopWall.Count)], i, m_iMapHeightSellSize);
		    }
		    for (int i = iWidthCenterIndex + 1; i < m_iMapWidthSellSzie; ++i)
		    {			
		    	SetMapPiece(m_lEdgeTopWall[Random.Range(0, m_lEdgeTopWall.Count)], i, m_iMapHeightSellSize);
		    }
        }
        else
        {
		    for (int i = 0; i < m_iMapWidthSellSzie; ++i)
		    {
		    	SetMapPiece(m_lEdgeTopWall[Random.Range(0, m_lEdgeTopWall.Count)], i, m_iMapHeightSellSize);
		    }            
        }	
		
        if (m_eNextEdgePos == Direction.Bottom || m_ePrevEdgePos == Direction.Bottom)
        {
		    for (int i = 0; i < iWidthCenterIndex - 1; ++i)
		    {
		    	SetMapPiece(m_lEdgeBottomWall[Random.Range(0, m_lEdgeBottomWall.Count)], i, -1);
		    }
		    for (int i = iWidthCenterIndex + 1; i < m_iMapWidthSellSzie; ++i)
		    {
		    	SetMapPiece(m_lEdgeBottomWall[Random.Range(0, m_lEdgeBottomWall.Count)], i, -1);
		    }            
        }
        else
        {
		    for (int i = 0; i < m_iMapWidthSellSzie; ++i)
		    {
		    	SetMapPiece(m_lEdgeBottomWall[Random.Range(0, m_lEdgeBottomWall.Count)], i, -1);
		    }            
        }
		
        if (m_eNextEdgePos == Direction.Left || m_ePrevEdgePos == Direction.Left)
        {
		    for (int i = 0; i < iHeightCenterIndex - 1; ++i)
		    {
		    	SetMapPiece(m_lEdgeLeftWall[Random.Range(0, m_lEdgeLeftWall.Count)], -1, i);
		    }
		    for (int i = iHeightCenterIndex + 1; i < m_iMapHeightSellSize; ++i)
		    {
		    	SetMapPiece(m_lEdgeLeftWall[Random.Range(0, m_lEdgeLeftWall.Count)], -1, i);
		    }            
        }
        else
        {
		    for (int i = 0; i < m_iMapHeightSellSize; ++i)
		    {
		    	SetMapPiece(m_lEdgeLeftWall[Random.Range(0, m_lEdgeLeftWall.Count)], -1, i);
		    }            
        }
		
        if (m_eNextEdgePos == Direction.Right || m_ePrevEdgePos == Direction.Right)
        {    
		    for (int i = 0; i < iHeightCenterIndex - 1; ++i)
		    {
		    	SetMapPiece(m_lEdgeRightWall[Random.Range(0, m_lEdgeRightWall.Count)], m_iMapWidthSellSzie, i);
		    }
		    for (int i = iHeightCenterIndex + 1; i < m_iMapHeightSellSize; ++i)
		    {
		    	SetMapPiece(m_lEdgeRightWall[Random.Range(0, m_lEdgeRightWall.Count)], m_iMapWidthSellSzie, i);
		    }   
        }
        else
        {
		    for (int i = 0; i < m_iMapHeightSellSize; ++i)
		    {
		    	SetMapPiece(m_lEdgeRightWall[Random.Range(0, m_lEdgeRightWall.Count)], m_iMapWidthSellSzie, i);
		    }            
        }
		
		// Corner pieces sit diagonally outside the map at (-1, -1) and at the opposite ends.
		SetMapPiece(m_pEdgeBottomLeftWall, -1, -1);	
		SetMapPiece(m_pEdgeBottomRightWall, m_iMapWidthSellSzie, -1);	
		SetMapPiece(m_pEdgeTopLeftWall, -1, m_iMapHeightSellSize);	
		SetMapPiece(m_pEdgeTopRightWall, m_iMapWidthSellSzie, m_iMapHeightSellSize);		
	}
	
	/// <summary>
	/// Places pieces until none fits, then fills gaps, adds walls and openings, and sets up the end
	/// tile.
	/// </summary>
	private void MakeMap()
	{
		bool isEndCheck = false;
		
		while (true)
		{						
			//초기화
			m_lScoreInfo.Clear();	
			
			TilemapGroup pieceMap;
			
			// Normal mode: a random piece id from the stage data, loaded through GetMapPiece.
			if (!isEndCheck)
			{
				pieceMap = GetMapPiece(m_pData.m_aMapPieces[UnityEngine.Random.Range(0, m_pData.m_aMapPieces.GetLength(0))]);
			}
			else
			{
				// End-check mode: test the remaining pieces one at a time from the back of the
				// list.
				if (m_lEndCheckMapPieceList.Count > 0)
				{
					pieceMap = m_lEndCheckMapPieceList[m_lEndCheckMapPieceList.Count - 1];
				}
				else
				{
					break;
				}
			}
			
			// Tries the piece at the left edge of every block column.
			for (int i = 0; i < m_iMapWidthSize; ++i)
			{
				m_iNowXIndex = i * m_iOneBlockSize;
				// Starts at the top edge and drops downward.
				m_iNowYIndex = m_iMapHeightSellSize;
				
				// Skips columns where a filled block of the piece would stick out past the left or
				// right side.
				if (SideCheck(pieceMap))
				{
					continue;
				}
										
				// Moves down one block at a time; CruchCheck steps back up one block on its first
				// collision, so the loop ends on the lowest free spot.
				while (!CruchCheck(pieceMap))
				{
					m_iNowYIndex -= m_iOneBlockSize;
				}
				
				//완전히 위를 벗어난 상황에는 점수평가 하지 않는다.
				if (m_iNowYIndex + pieceMap.Tilemaps[0].GridHeight - 1 > m_iMapHeightSellSize)
				{
					// Rejects spots where the piece's top row lies above the map top; with a
					// 24-cell height and a 12-cell piece, y=18 gives 29 and is rejected, while
					// y=12 gives 23 and is kept.
					continue;
				}			
                
                //점수 평가
				PosScoreInfo kScoreInfo = new PosScoreInfo();
				// Trial placement: the score is taken with the piece on the map, then the piece is
				// removed again. DeleteMapPiece writes EMPTY_BLOCK, so tiles this call overwrote
				// are not brought back.
				SetMapPiece(pieceMap, m_iNowXIndex, m_iNowYIndex);		
				kScoreInfo.m_iScore = GetScore(pieceMap.Tilemaps[0]);			
				DeleteMapPiece(pieceMap, m_iNowXIndex, m_iNowYIndex);	
				kScoreInfo.m_iXPos = m_iNowXIndex;
				kScoreInfo.m_iYPos = m_iNowYIndex;
				m_lScoreInfo.Add(kScoreInfo);
			}
			
			// No spot found for this piece in any column.
			if (m_lScoreInfo.Count == 0)
			{
				if (!isEndCheck)
				{
					isEndCheck = true;
					// First failure: the list is rebuilt with every piece, minus the one that just
					// failed.
					m_lEndCheckMapPieceList = new List<TilemapGroup>();
					for (int i = 0; i < m_pData.m_aMapPieces.GetLength(0); ++i)
					{
						m_lEndCheckMapPieceList.Add(GetMapPiece(m_pData.m_aMapPieces[i]));
					}
					// List.Remove drops only the first matching reference.
					m_lEndCheckMapPieceList.Remove(pieceMap);
					
					continue;
				}
				else
				{
					// Each failing piece is removed; the build stops once every piece has failed
					// in a row.
					m_lEndCheckMapPieceList.Remove(pieceMap);			
					
					if (m_lEndCheckMapPieceList.Count == 0)
					{
						break;
					}
					else
					{
						continue;
					}
				}
			}
			else
			{
				// A successful fit returns the loop to random picks, so a later failure rebuilds
				// the full list.
				isEndCheck = false;
			}
			
			//최고 점수 뽑기 (같은 점수도 있기에 Sort하긴 힘듬)
			float iMaxScore = m_lScoreInfo[0].m_iScore - 1;		
			// Starting one below the first score makes sure the first entry is always taken as the
			// running maximum.
			for (int i = 0; i < m_lScoreInfo.Count; ++i)
			{
				if (m_lScoreInfo[i].m_iScore > iMaxScore)
				{
					iMaxScore = m_lScoreInfo[i].m_iScore;
				}
			}
			
			// All spots tied on the top score are collected, and one is picked at random.
			List<PosScoreInfo> lMaxScoreInfoList = new List<PosScoreInfo>();
			
			for (int i = 0; i < m_lScoreInfo.Count; ++i)
			{
				if (m_lScoreInfo[i].m_iScore == iMaxScore)
				{
					lMaxScoreInfoList.Add(m_lScoreInfo[i]);
				}
			}
			
			PosScoreInfo kPickScoreInfo = lMaxScoreInfoList[UnityEngine.Random.Range(0, lMaxScoreInfoList.Count)];
			// Permanent placement of the chosen spot.
			SetMapPiece(pieceMap, kPickScoreInfo.m_iXPos, kPickScoreInfo.m_iYPos);	
		}
								
		// Tests only the lower-left cell of each block on layer 0 to decide whether the block is
		// empty.
		for (int i = 0; i < m_iMapWidthSize; ++i)
		{
			for (int j = 0; j < m_iMapHeightSize; ++j)
			{
				if (m_pMap.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) == EMPTY_BLOCK)
				{				
					SetMapPiece(m_pEmpty, i * m_iOneBlockSize, j * m_iOneBlockSize);	
				}
			}
		}		
		
        // Edge walls go first; the openings are stamped afterwards and overwrite those cells where
        // they are filled.
        EdgeWallMake();
		StartWallMake();	
		EndWallMake();		
		
		// If several children carry the same component, the last one found is kept.
		for (int i = 0; i < m_pMap.Tilemaps[1].transform.childCount; ++i)
		{
			if (m_pMap.Tilemaps[1].transform.GetChild(i).GetComponent<StartTileObj>() != null)
			{
				m_pStartTile = m_pMap.Tilemaps[1].transform.GetChild(i).GetComponent<StartTileObj>();
			}
			if (m_pMap.Tilemaps[1].transform.GetChild(i).GetComponent<EndTileObj>() != null)
			{
				m_pEndTile = m_pMap.Tilemaps[1].transform.GetChild(i).GetComponent<EndTileObj>();
			}			
		}
		
		// Locked means a looping "idel_lock" animation on track 0 and a solid collider; open means
		// "idel_open" and a trigger collider.
		if (m_pEndTile != null)
		{
			if (m_isLock == true)
			{
				m_pEndTile.m_pSkeletonAnim.AnimationState.SetAnimation (0, "idel_lock", true);
				m_pEndTile.GetComponent<BoxCollider2D>().isTrigger = false;
			}
			else
			{
				m_pEndTile.m_pSkeletonAnim.AnimationState.SetAnimation (0, "idel_open", true);
				m_pEndTile.GetComponent<BoxCollider2D>().isTrigger = true;
			}
		}
		
		// Rebuilds each layer's mesh so that all the tile data changes become visible.
		for (int i = 0; i < m_pMap.Tilemaps.Count; ++i)
		{
			m_pMap.Tilemaps[i].UpdateMesh();
		}
		
	}
	
	/// <summary>
	/// Reports whether the piece at the current position overlaps a filled map block or drops below
	/// row 0, and on either hit moves m_iNowYIndex up one block before returning true.
	/// </summary>
	private bool CruchCheck(TilemapGroup piece)
	{
        // Integer division, so a piece 14 cells wide is tested as 2 blocks, and only the
        // lower-left cell of each block is sampled.
        for (int i = 0; i < piece.Tilemaps[0].GridWidth / m_iOneBlockSize; ++i)
        {
            for (int j = 0; j < piece.Tilemaps[0].GridHeight / m_iOneBlockSize; ++j)
            {
				//바닥 충돌
                if (piece.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK && 
                    m_pMap.Tilemaps[0].GetTileData(m_iNowXIndex + i * m_iOneBlockSize, m_iNowYIndex + j * m_iOneBlockSize) != EMPTY_BLOCK)
                {
                    m_iNowYIndex += m_iOneBlockSize;
                    return true;
                }
					
                if (piece.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK && 
                    m_iNowYIndex + j * m_iOneBlockSize < 0)
                {
                    m_iNowYIndex += m_iOneBlockSize;
                    return true;
                }				
            }
        }
		
        return false;		
	}
	
	/// <summary>
	/// Returns true if any filled block of the piece lies left of cell 0 or at or past the map
	/// width; with an 18-cell width, a block at x=12 plus 6 lands on 18 and is rejected.
	/// </summary>
	private bool SideCheck(TilemapGroup piece)
	{
        for (int i = 0; i < piece.Tilemaps[0].GridWidth / m_iOneBlockSize; ++i)
        {
            for (int j = 0; j < piece.Tilemaps[0].GridHeight / m_iOneBlockSize; ++j)
            {
				//벽보다 옆으로 넘어지는 상황
                if ((piece.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK &&
                    	m_iNowXIndex + i * m_iOneBlockSize < 0)
						||
                    (piece.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK &&
                    	m_iNowXIndex + i * m_iOneBlockSize >= m_iMapWidthSellSzie))
                {
                    return true;
                }
            }
        }
				
		return false;		
	}
	
	/// <summary>
	/// Weighted sum of board features, read while the trial piece is on the map at m_iNowXIndex and
	/// m_iNowYIndex. Height, holes and covered cells count against a spot; full lines and contact
	/// with blocks, walls and the floor count in its favour.
	/// </summary>
	private float GetScore(STETilemap piece)
	{				
		float iMark = 0;
		
		iMark += -3.78f * GetTotalHeight();	
		iMark += -8.8f * GetTotalEmptySpace();
		iMark += -0.59f * GetTotalEmptyBlock();
		iMark += 8.2f * GetCompleteLine();
		iMark += 3.7f * GetOtherBlockContect(piece);
		iMark += 2.5f * GetWallContect(piece);
		iMark += 4.0f * GetBottomContect(piece);
		
		return iMark;
	}
	
	/// <summary>
	/// Counts the piece's filled blocks that sit on map row 0.
	/// </summary>
	private int GetBottomContect(STETilemap piece)
	{	
		int iCount = 0;
		
        for (int i = 0; i < piece.GridWidth / m_iOneBlockSize; ++i)
        {
            for (int j = 0; j < piece.GridHeight / m_iOneBlockSize; ++j)
            {
                if (piece.GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK &&
					m_iNowYIndex + j * m_iOneBlockSize == 0)
                {
                   	iCount += 1;
                }
            }
        }	
		
		return iCount;
	}
	
	/// <summary>
	/// Counts the piece's filled blocks in the leftmost block column (x 0) or the rightmost one
	/// (width minus 6, which is 12 for 18 cells).
	/// </summary>
	private int GetWallContect(STETilemap piece)
	{	
		int iCount = 0;
		
        for (int i = 0; i < piece.GridWidth / m_iOneBlockSize; ++i)
        {
            for (int j = 0; j < piece.GridHeight / m_iOneBlockSize; ++j)
            {
                if ((piece.GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK &&
					 	m_iNowXIndex + i * m_iOneBlockSize == 0) ||
					(piece.GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK &&
					 	 m_iNowXIndex + i * m_iOneBlockSize == m_iMapWidthSellSzie - m_iOneBlockSize))
                {
                   iCount += 1;
                }
            }
        }	
		
		return iCount;		
	}
	
	/// <summary>
	/// For each filled block of the piece, checks the four neighbouring blocks one block away. A
	/// neighbour counts when the map is filled there and the piece itself is empty there, so the
	/// piece's own cells, already on the map, do not count toward its score.
	/// </summary>
	private int GetOtherBlockContect(STETilemap piece)
	{	
		int iCount = 0;
		
        for (int i = 0; i < piece.GridWidth / m_iOneBlockSize; ++i)
        {
            for (int j = 0; j < piece.GridHeight / m_iOneBlockSize; ++j)
            {
                if (piece.GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK)
                {
					if (m_pMap.Tilemaps[0].GetTileData(m_iNowXIndex + i * m_iOneBlockSize, m_iNowYIndex + j * m_iOneBlockSize + m_iOneBlockSize) != EMPTY_BLOCK 
						&& piece.GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize + m_iOneBlockSize) == EMPTY_BLOCK)
                    {
                        iCount += 1;
                    }
					if (m_pMap.Tilemaps[0].GetTileData(m_iNowXIndex + i * m_iOneBlockSize, m_iNowYIndex + j * m_iOneBlockSize - m_iOneBlockSize) != EMPTY_BLOCK 
						&& piece.GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize - m_iOneBlockSize) == EMPTY_BLOCK)
                    {
                        iCount += 1;
                    }
					if (m_pMap.Tilemaps[0].GetTileData(m_iNowXIndex + i * m_iOneBlockSize - m_iOneBlockSize, m_iNowYIndex + j * m_iOneBlockSize) != EMPTY_BLOCK 
						&& piece.GetTileData(i * m_iOneBlockSize - m_iOneBlockSize, j * m_iOneBlockSize) == EMPTY_BLOCK)
                    {
                        iCount += 1;
                    }
					if (m_pMap.Tilemaps[0].GetTileData(m_iNowXIndex + i * m_iOneBlockSize + m_iOneBlockSize, m_iNowYIndex + j * m_iOneBlockSize) != EMPTY_BLOCK 
						&& piece.GetTileData(i * m_iOneBlockSize + m_iOneBlockSize, j * m_iOneBlockSize) == EMPTY_BLOCK)
                    {
                        iCount += 1;
                    }					
                }
            }
        }	
		
		return iCount;
	}
	
	/// <summary>
	/// A row counts when every cell (j, i) for j below m_iMapWidthSize is filled; the coordinates
	/// are used unscaled, as given.
	/// </summary>
	private int GetCompleteLine()
	{	
		int iCount = 0;
		
        for (int i = 0; i < m_iMapHeightSize; ++i)
        {
			bool isComaplete = true;
			
            for (int j = 0; j < m_iMapWidthSize; ++j)
            {
				if (m_pMap.Tilemaps[0].GetTileData(j, i) == EMPTY_BLOCK)
				{
					isComaplete = false;
					break;
				}
            }
			
			if (isComaplete)
			{
				iCount += 1;
			}
        }	
		
		return iCount;
	}
	
	/// <summary>
	/// For each block column, finds the highest filled block, then counts filled blocks downward
	/// until the first empty one. A column solid all the way down to row 0 sets the running total
	/// back to 0. Empty columns add nothing.
	/// </summary>
	private int GetTotalEmptyBlock()
	{				
		int iCount = 0;
				
		for (int i = 0; i < m_iMapWidthSize; ++i)
        {         	
			int iTopIndex = -1;
			
			// The scan starts at row m_iMapHeightSize, one block above the top row of the map.
			for (int j = m_iMapHeightSize; j >= 0 ; --j)
			{
				if (m_pMap.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK)
				{
					iTopIndex = j;
					break;
				}
			}
			
			for (int j = iTopIndex; j >= 0 ; --j)
			{
				if (m_pMap.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) == EMPTY_BLOCK)
				{
					break;
				}
				else
				{
					if (j == 0)
					{
						iCount = 0;
						break;
					}
						
					iCount += 1;
				}
			}
         }
		
		return iCount;
	}
	
	/// <summary>
	/// Counts empty blocks at or below each column's highest filled block; for example, filled rows
	/// 3 and 1 leave rows 2 and 0 empty, adding 2.
	/// </summary>
	private int GetTotalEmptySpace()
	{				
		int iCount = 0;
				
		for (int i = 0; i < m_iMapWidthSize; ++i)
        {         	
			int iTopIndex = -1;
			
			for (int j = m_iMapHeightSize; j >= 0 ; --j)
			{
				if (m_pMap.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK)
				{
					iTopIndex = j;
					break;
				}
			}
			
			for (int j = iTopIndex; j >= 0 ; --j)
			{
				if (m_pMap.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) == EMPTY_BLOCK)
				{
					iCount += 1;
				}
			}
         }
		
		return iCount;
	}
	
	/// <summary>
	/// Sums, over all columns, the highest filled block row plus 1; for example, a top block at row
	/// 2 adds 3, and an empty column adds 0.
	/// </summary>
	private int GetTotalHeight()
	{		
		int iCount = 0;
		
		for (int i = 0; i < m_iMapWidthSize; ++i)
        {
        	int iHeight = 0;
			for (int j = m_iMapHeightSize; j >= 0 ; --j)
			{
				if (m_pMap.Tilemaps[0].GetTileData(i * m_iOneBlockSize, j * m_iOneBlockSize) != EMPTY_BLOCK)
				{
					iHeight = j + 1;
					break;
				}
			}
			
			iCount += iHeight;
         }
		
		return iCount;
	}
	
	/// <summary>
	/// Copies only the piece's filled cells, so whatever lay under its empty parts is kept.
	/// </summary>
	private void SetMapPiece(TilemapGroup piece, int xPos, int yPos)
	{
        // Layer i of the piece is written to layer i of the map, so the map needs at least as many
        // layers as the piece.
        for (int i = 0; i < piece.Tilemaps.Count; ++i)
        { 
		    for (int j = 0; j < piece.Tilemaps[i].GridWidth; ++j)
		    {
		        for (int k = 0; k < piece.Tilemaps[i].GridHeight; ++k)
		        {
		            if (piece.Tilemaps[i].GetTileData(j, k) != EMPTY_BLOCK)
		                m_pMap.Tilemaps[i].SetTileData(xPos + j, yPos + k, piece.Tilemaps[i].GetTileData(j, k));
		        }
		    }
        }
	}
	
	/// <summary>
	/// Clears only the cells the piece fills on each layer, not its whole bounding box.
	/// </summary>
	private void DeleteMapPiece(TilemapGroup piece, int xPos, int yPos)
	{
        // Mirrors SetMapPiece layer by layer, at the same offsets.
        for (int i = 0; i < piece.Tilemaps.Count; ++i)
        { 		
		    for (int j = 0; j < piece.Tilemaps[i].GridWidth; ++j)
		    {
		        for (int k = 0; k < piece.Tilemaps[i].GridHeight; ++k)
		        {
		            if (piece.Tilemaps[i].GetTileData(j, k) != EMPTY_BLOCK)
		                m_pMap.Tilemaps[i].SetTileData(xPos + j, yPos + k, EMPTY_BLOCK);
		        }
		    }
        }
	}
	
	/// <summary>
	/// Loads the prefab "MapPiece_" plus the id from the folder of the theme whose id matches the
	/// currently selected map's theme.
	/// </summary>
	private TilemapGroup GetMapPiece(int id)
	{						
		for (int i = 0; i < MapManager.GetInst().m_lThemaDataList.Count; ++i)
		{
			if (MapManager.GetInst().m_lThemaDataList[i].m_iId == MapManager.GetInst().GetNowSelectMap().m_iThemaId)
			{
				GameObject kGameObject = ResourcesManager.GetInst().GetMapPieceResources(MapManager.GetInst().m_lThemaDataList[i].m_strName, "MapPiece_" + id) as GameObject;
				return kGameObject.GetComponent<TilemapGroup>();	
			}
		}
		
		// Reached when no theme id matches.
		return null;
	}
}
