/*
 * Builds the 9×9 play grid from level tile data and answers queries about it. Create clears shared
 * flags on several object classes, then CreateBoard turns TileDatas into reusable Tile objects,
 * spends pending booster counts, flood-fills and splits multi-tile objects so only one tile per
 * piece hosts the object, creates the play objects and, unless running logic-only, their UI;
 * SetBoardSize then centres the board on its occupied cells. On the first four levels, when
 * tutorials may be shown, a color-A pattern is forced in the middle and other cubes are recolored
 * to avoid matches, and ManipulateFallingTiles steers refill colors the same way. The static
 * instance set in Awake backs the static GetTile, and every query walks BoardTiles, indexed
 * [x][y].
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObviNorTwo
{
	public class Board : MonoBehaviour
	{
		/// <summary>
		/// Must run before any static GetTile call, because those calls read Board.instance; the
		/// toy flag starts false here and only CreateBoard sets it.
		/// </summary>
		private void Awake()
		{
			Board.instance = this;
			this.dont_falld_down_toy = false;
		}

		/// <summary>
		/// Rebuilds the board in a fixed order: CreateBoard must fill BoardTiles first, because
		/// SetBoardSize calls CachePosition on every tile it finds there.
		/// </summary>
		public void Create()
		{
			// Each of these classes starts the new board with its static flag cleared, before any
			// of their objects are created below.
			SpaceshipLogic.staticEventManaged = false;
			MovingPigLogic.staticEventManaged = false;
			BubblesMachineLogic.staticEventManaged = false;
			BallonsLogic.staticEventManaged = false;
			HelicopterLogic.staticEventManaged = false;
			SoapALogic.staticEventManaged = false;
			SoapBLogic.staticEventManaged = false;
			BallonsMachineLogic.staticEventManaged = false;
			this.CreateBoard();
			this.SetBoardSize();
		}

		/// <summary>
		/// Moves BoardParent so the bounding box of the existing tiles sits at the centre, then
		/// caches each tile's new position; logic-only runs skip all of this.
		/// </summary>
		private void SetBoardSize()
		{
			if (GameHandler.instance.OnlyLogic)
			{
				return;
			}
			// Sentinels outside the 0–8 index range, so the first existing tile replaces them;
			// GetTileData reports unlisted cells as existing, so they stay only when every one of
			// the 81 cells is listed with Exist false.
			int minX = 100;
			int maxX = -1;
			int minY = 100;
			int maxY = -1;
			for (int i = 0; i < Board.MaxBoardCells; i++)
			{
				for (int j = 0; j < Board.MaxBoardCells; j++)
				{
					TileData tileData = this.GetTileData(i, j);
					if (tileData.Exist)
					{
						minX = ((i < minX) ? i : minX);
						maxX = ((i > maxX) ? i : maxX);
						minY = ((j < minY) ? j : minY);
						maxY = ((j > maxY) ? j : maxY);
					}
				}
			}
			int width = maxX - minX + 1;
			int height = maxY - minY + 1;
			// Centre of the occupied box in cell units; for example columns 0..6 give width 7 and
			// x = 0 + 6 * 0.5 = 3, while columns 1..7 give x = 4.
			float x = (float)minX + (float)(width - 1) * 0.5f;
			float y = (float)minY + (float)(height - 1) * 0.5f;
			// Cell 4 is the middle of a 9-cell axis, so the offset is how far the occupied centre
			// sits from it: 3 - 4 = -1 cell in the example above, then scaled to local units by
			// GetTileSize.
			Vector2 offset = new Vector2(x - 4f, y - 4f);
			offset *= this.GetTileSize();
			// The local position is zeroed first so TransformPoint measures the offset from the
			// parent's base placement, not from a shift left by an earlier call; the negated world
			// point becomes the new position, keeping the original z.
			this.BoardParent.localPosition = new Vector3(0f, 0f, this.BoardParent.localPosition.z);
			this.boardNewPos = this.BoardParent.TransformPoint(offset) * -1f;
			this.boardNewPos.z = this.BoardParent.position.z;
			this.BoardParent.position = this.boardNewPos;
			// Positions are cached only after the parent has moved, so every tile, including
			// non-existing ones, stores its final location.
			for (int k = 0; k < Board.MaxBoardCells; k++)
			{
				for (int l = 0; l < Board.MaxBoardCells; l++)
				{
					Board.GetTile(k, l, false).CachePosition();
				}
			}
		}

		/// <summary>
		/// Runs in passes that depend on each other: booster edits to tile data, tile creation,
		/// multi-tile grouping and splitting, play object creation, tutorial recoloring, then UI
		/// creation. Later passes read tile.tileData written by tile.Create in the second pass.
		/// </summary>
		private void CreateBoard()
		{
			// Pending booster counts are applied to the tile data before any Tile is created, so
			// the chosen cells are built with the new object ids.
			if (GameHandler.BoostData != null)
			{
				if (GameHandler.BoostData.A > 0 || GameHandler.BoostData.B > 0 || GameHandler.BoostData.C > 0)
				{
					GameHandler.instance.gameOverData.startedWithBooster = true;
					List<TileData> boostCandidates = new List<TileData>();
					for (int i = 0; i < Board.MaxBoardCells; i++)
					{
						for (int j = 0; j < Board.MaxBoardCells; j++)
						{
							TileData tileData = this.GetTileData(i, j);
							// Only tiles whose MainPlayObject id is 1 are eligible to receive a
							// booster.
							if (tileData.MainPlayObject == 1)
							{
								boostCandidates.Add(tileData);
							}
						}
					}
					// Each pick removes its tile from the pool, so no tile gets two boosters;
					// counter A is spent first, then B, then C. With A = 2 and B = 1, the first
					// two random tiles get id 2 or 3 and the third gets 4. Counts left when the
					// pool runs dry are lost when BoostData is cleared below.
					while (boostCandidates.Count > 0 && (GameHandler.BoostData.A > 0 || GameHandler.BoostData.B > 0 || GameHandler.BoostData.C > 0))
					{
						int index = UnityEngine.Random.Range(0, boostCandidates.Count);
						TileData target = boostCandidates[index];
						boostCandidates.RemoveAt(index);
						if (GameHandler.BoostData.A > 0)
						{
							GameHandler.BoostData.A--;
							// Unity's integer Random.Range excludes the upper bound, so this
							// yields 2 or 3.
							target.MainPlayObject = UnityEngine.Random.Range(2, 4);
						}
						else if (GameHandler.BoostData.B > 0)
						{
							GameHandler.BoostData.B--;
							target.MainPlayObject = 4;
						}
						else if (GameHandler.BoostData.C > 0)
						{
							GameHandler.BoostData.C--;
							target.MainPlayObject = 5;
						}
					}
				}
				// Cleared even when every counter was zero, so boosters are spent on one board
				// creation only.
				GameHandler.BoostData = null;
			}
			// Rows and Tile objects are added only when missing, so a second Create reuses the
			// earlier GameObjects and only calls tile.Create with fresh data.
			for (int x = 0; x < Board.MaxBoardCells; x++)
			{
				if (this.BoardTiles.Count <= x)
				{
					this.BoardTiles.Add(new List<Tile>());
				}
				for (int y = 0; y < Board.MaxBoardCells; y++)
				{
					TileData data = this.GetTileData(x, y);
					bool exists = this.BoardTiles[x].Count > y;
					Tile tile = null;
					if (exists)
					{
						tile = this.BoardTiles[x][y];
					}
					else
					{
						tile = UnityEngine.Object.Instantiate<GameObject>(this.TilePrefab).GetComponent<Tile>();
						this.BoardTiles[x].Add(tile);
					}
					tile.Create(data);
				}
			}
			// Collects connected groups of multi-tile objects; types[g] records which type, main
			// or front, started group g.
			List<List<Tile>> multiTileGroups = new List<List<Tile>>();
			List<PlayObjectBaseLogic.PlayObjectType> types = new List<PlayObjectBaseLogic.PlayObjectType>();
			for (int x = 0; x < Board.MaxBoardCells; x++)
			{
				for (int y = 0; y < Board.MaxBoardCells; y++)
				{
					Tile tile = this.BoardTiles[x][y];
					TileData data = tile.tileData;
					if (tile.IsExist())
					{
						PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(data.MainPlayObject);
						PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(data.FrontPlayObject);
						bool mainIsMulti = Board.IsMultiTileObject(mainType);
						bool frontIsMulti = Board.IsMultiTileObject(frontType);
						// A tile already reached by an earlier flood fill must not start a second
						// group for the same object.
						bool alreadyGrouped = false;
						if (mainIsMulti || frontIsMulti)
						{
							for (int g = 0; g < multiTileGroups.Count; g++)
							{
								for (int t = 0; t < multiTileGroups[g].Count; t++)
								{
									if (tile == multiTileGroups[g][t])
									{
										alreadyGrouped = true;
									}
								}
							}
							if (!alreadyGrouped)
							{
								List<Tile> group = new List<Tile>();
								// When both layers are multi-tile, the main type drives the fill;
								// the fill matches that type on either layer of neighboring tiles.
								this.SearchRecursiveMultiTile(mainIsMulti ? mainType : frontType, x, y, group);
								multiTileGroups.Add(group);
								types.Add(mainIsMulti ? mainType : frontType);
							}
						}
					}
				}
			}
			// Splitting rebuilds the list with each piece's anchor first, so types are re-read
			// from each group's first tile to stay aligned index by index.
			multiTileGroups = this.SplitMultiTiles(multiTileGroups, types);
			types.Clear();
			for (int g = 0; g < multiTileGroups.Count; g++)
			{
				TileData firstData = multiTileGroups[g][0].tileData;
				PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(firstData.MainPlayObject);
				PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(firstData.FrontPlayObject);
				bool mainIsMulti = Board.IsMultiTileObject(mainType);
				types.Add(mainIsMulti ? mainType : frontType);
			}
			// Object creation pass: Init runs on every tile, but objects are created only on
			// existing tiles.
			for (int x = 0; x < Board.MaxBoardCells; x++)
			{
				for (int y = 0; y < Board.MaxBoardCells; y++)
				{
					Tile tile = this.BoardTiles[x][y];
					TileData data = tile.tileData;
					tile.Init();
					if (tile.IsExist())
					{
						List<Tile> group = null;
						bool inGroupMain = false;
						bool inGroupFront = false;
						// Start as true for layers that are not multi-tile; for a tile that
						// belongs to no group, the search loop below still overwrites them with
						// false, which leaves skipMain and skipFront false.
						bool isGroupOriginMain = !Board.IsMultiTileObject(GameHandler.ConvertMainType(tile.tileData.MainPlayObject));
						bool isGroupOriginFront = !Board.IsMultiTileObject(GameHandler.ConvertMainType(tile.tileData.FrontPlayObject));
						int groupSize = 0;
						for (int g = 0; g < multiTileGroups.Count; g++)
						{
							PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(tile.tileData.MainPlayObject);
							PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(tile.tileData.FrontPlayObject);
							bool mainIsMulti = Board.IsMultiTileObject(mainType);
							bool frontIsMulti = Board.IsMultiTileObject(frontType);
							Tile origin = multiTileGroups[g][0];
							for (int t = 0; t < multiTileGroups[g].Count; t++)
							{
								if (tile == multiTileGroups[g][t])
								{
									inGroupMain = mainIsMulti;
									inGroupFront = frontIsMulti;
								}
								// Keeps the member with the smallest x and y; for a 2×2 piece at
								// (3,5),(4,5),(3,6),(4,6) the origin ends as (3,5), and only that
								// tile creates the multi-tile object.
								if (multiTileGroups[g][t].GetX() <= origin.GetX() && multiTileGroups[g][t].GetY() <= origin.GetY())
								{
									origin = multiTileGroups[g][t];
								}
							}
							isGroupOriginMain = (origin == tile && mainIsMulti);
							isGroupOriginFront = (origin == tile && frontIsMulti);
							group = multiTileGroups[g];
							groupSize = multiTileGroups[g].Count;
							// Stops at the tile's own group so group and groupSize describe it.
							if (inGroupMain || inGroupFront)
							{
								break;
							}
						}
						PlayObjectBaseLogic.PlayObjectType createType = GameHandler.ConvertMainType(data.MainPlayObject);
						// Boss types and BIRD_CLOCK_HOUSE are replaced per GetOverrideType before
						// creation; the grouping above used the unreplaced ids.
						createType = Board.GetOverrideType(createType);
						if (createType == PlayObjectBaseLogic.PlayObjectType.TOY_MACHINE)
						{
							// Set whenever a toy machine is placed and not cleared by Create, only
							// by Awake.
							this.dont_falld_down_toy = true;
						}
						// Non-origin tiles of a multi-tile piece create nothing for that layer, so
						// the piece exists once.
						bool skipMain = inGroupMain && !isGroupOriginMain;
						bool skipFront = inGroupFront && !isGroupOriginFront;
						// An EMPTY_TILE is reported to the tile as an exit with no object, and no
						// main object is created.
						if (createType == PlayObjectBaseLogic.PlayObjectType.EMPTY_TILE)
						{
							tile.OnPlayObjectExit(null);
							skipMain = true;
						}
						// Mapped to NORMAL_CUBE before GetSubByMain, so it receives a random
						// color.
						if (createType == PlayObjectBaseLogic.PlayObjectType.NONE_REGULAR)
						{
							createType = PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE;
						}
						PlayObjectBaseLogic.PlayObjectColor subType = this.GetSubByMain(createType);
						if (!skipMain)
						{
							// groupSize is passed as customID; for walls it picks the class in
							// CreatePlayObject. UI is not requested here because the final pass
							// builds it after tutorial recoloring.
							PlayObjectBaseLogic mainObject = this.CommonCreateNewPlayObject(tile, createType, subType, false, false, groupSize, false);
							if (Board.IsMultiTileObject(createType))
							{
								// The origin's object receives the whole group, so it spans every
								// tile of its piece.
								mainObject.SetTile(group);
							}
						}
						// Front id 0 means no front layer; the front object gets its color from
						// its own type, not from the main one.
						if (data.FrontPlayObject != 0 && !skipFront)
						{
							createType = GameHandler.ConvertMainType(data.FrontPlayObject);
							subType = this.GetSubByMain(createType);
							PlayObjectBaseLogic frontObject = this.CommonCreateNewPlayObject(tile, createType, subType, false, false, groupSize, false);
							if (Board.IsMultiTileObject(createType))
							{
								frontObject.SetTile(group);
							}
						}
					}
				}
			}
			// Tutorial boards for levels 1–4 force 2, 5, 7 or 9 color-A cells around (4,4) so a
			// match is available.
			if (GameHandler.LevelNumber <= 4 && Common.CanShowTutorial())
			{
				List<Tile> tutorialTiles = new List<Tile>();
				if (GameHandler.LevelNumber == 1)
				{
					tutorialTiles.AddRange(this.CreateMatchInCenter(2));
				}
				if (GameHandler.LevelNumber == 2)
				{
					tutorialTiles.AddRange(this.CreateMatchInCenter(5));
				}
				if (GameHandler.LevelNumber == 3)
				{
					tutorialTiles.AddRange(this.CreateMatchInCenter(7));
				}
				if (GameHandler.LevelNumber == 4)
				{
					tutorialTiles.AddRange(this.CreateMatchInCenter(9));
				}
				// The forced cells are passed as the ignore list so the recoloring leaves them as
				// they are and instead avoids matching them from their neighbors.
				this.ManipulateTileNoMatch(this.GetAllTiles(), tutorialTiles);
			}
			// Logic-only runs have all play objects but no UI.
			if (GameHandler.instance.OnlyLogic)
			{
				return;
			}
			// Group membership and origin are worked out again exactly as in the creation pass, to
			// decide which objects get visuals.
			for (int x = 0; x < Board.MaxBoardCells; x++)
			{
				for (int y = 0; y < Board.MaxBoardCells; y++)
				{
					Tile tile = this.BoardTiles[x][y];
					bool inGroupMain = false;
					bool inGroupFront = false;
					bool isGroupOriginMain = !Board.IsMultiTileObject(GameHandler.ConvertMainType(tile.tileData.MainPlayObject));
					bool isGroupOriginFront = !Board.IsMultiTileObject(GameHandler.ConvertMainType(tile.tileData.FrontPlayObject));
					for (int g = 0; g < multiTileGroups.Count; g++)
					{
						PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(tile.tileData.MainPlayObject);
						PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(tile.tileData.FrontPlayObject);
						bool mainIsMulti = Board.IsMultiTileObject(mainType);
						bool frontIsMulti = Board.IsMultiTileObject(frontType);
						Tile origin = multiTileGroups[g][0];
						for (int t = 0; t < multiTileGroups[g].Count; t++)
						{
							if (tile == multiTileGroups[g][t])
							{
								inGroupMain = mainIsMulti;
								inGroupFront = frontIsMulti;
							}
							if (multiTileGroups[g][t].GetX() <= origin.GetX() && multiTileGroups[g][t].GetY() <= origin.GetY())
							{
								origin = multiTileGroups[g][t];
							}
						}
						isGroupOriginMain = (origin == tile && mainIsMulti);
						isGroupOriginFront = (origin == tile && frontIsMulti);
						if (inGroupMain || inGroupFront)
						{
							break;
						}
					}
					for (int o = 0; o < tile.ObjectsInTile.Count; o++)
					{
						PlayObjectBaseLogic playObject = tile.ObjectsInTile[o];
						// UI is made for ordinary objects, for tiles outside any group and for
						// group origins; a multi-tile object held by a non-origin tile gets none,
						// so each piece is drawn once.
						if (!Board.IsMultiTileObject(playObject.MainType) || !(inGroupMain || inGroupFront) || isGroupOriginMain || isGroupOriginFront)
						{
							PlayObjectBaseUI playObjectUI = playObject.CreatePlayObjectUI();
							playObjectUI.OnCreate(playObject);
							playObjectUI.Init();
							// Positioned at the object's current tile in board-local coordinates,
							// matching CommonCreateNewPlayObject when it builds UI.
							playObjectUI.Position(GraphicHelper.GetPositionInBoardLocal(playObject.CurrentTile.GetX(), playObject.CurrentTile.GetY()));
						}
					}
				}
			}
		}

		/// <summary>
		/// Cuts flood-filled groups into rectangles of fixed sizes, tried in list order, so
		/// adjacent pieces of one type become separate objects. Each rectangle takes its anchor
		/// tile as its top-left (lowest x and y) and puts it at index 0. Types not in splitTypes
		/// keep their whole group; tiles of a split type that fit no size are left out of the
		/// result.
		/// </summary>
		private List<List<Tile>> SplitMultiTiles(List<List<Tile>> groups, List<PlayObjectBaseLogic.PlayObjectType> types)
		{
			// LIGHT_WALL, COLOR_RINGS and the ROCKETSHIP types are multi-tile but absent here, so
			// their flood-filled groups pass through unchanged.
			List<PlayObjectBaseLogic.PlayObjectType> splitTypes = new List<PlayObjectBaseLogic.PlayObjectType>
			{
				PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_A,
				PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_B,
				PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR,
				PlayObjectBaseLogic.PlayObjectType.CANS,
				PlayObjectBaseLogic.PlayObjectType.BOWLING,
				PlayObjectBaseLogic.PlayObjectType.WALL_A,
				PlayObjectBaseLogic.PlayObjectType.WALL_B,
				PlayObjectBaseLogic.PlayObjectType.WALL_C,
				PlayObjectBaseLogic.PlayObjectType.WALL_D,
				PlayObjectBaseLogic.PlayObjectType.WALL_E,
				PlayObjectBaseLogic.PlayObjectType.JAR_LINE_BOXS
			};
			List<List<Tile>> result = new List<List<Tile>>();
			// Sizes are (width in x, height in y) tried in order; walls try 3×2 before 2×2, and
			// JAR_LINE_BOXS ends with 1×1, which matches any anchor, so none of its tiles are left
			// over.
			Dictionary<PlayObjectBaseLogic.PlayObjectType, List<Vector2Int>> shapes = new Dictionary<PlayObjectBaseLogic.PlayObjectType, List<Vector2Int>>();
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_A, new List<Vector2Int>
			{
				new Vector2Int(3, 2),
				new Vector2Int(2, 2)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_B, new List<Vector2Int>
			{
				new Vector2Int(3, 2),
				new Vector2Int(2, 2)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_C, new List<Vector2Int>
			{
				new Vector2Int(3, 2),
				new Vector2Int(2, 2)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_D, new List<Vector2Int>
			{
				new Vector2Int(3, 2),
				new Vector2Int(2, 2)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_E, new List<Vector2Int>
			{
				new Vector2Int(3, 2),
				new Vector2Int(2, 2)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.JAR_LINE_BOXS, new List<Vector2Int>
			{
				new Vector2Int(1, 3),
				new Vector2Int(1, 2),
				new Vector2Int(3, 1),
				new Vector2Int(2, 1),
				new Vector2Int(1, 1)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR, new List<Vector2Int>
			{
				new Vector2Int(2, 2)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_A, new List<Vector2Int>
			{
				new Vector2Int(2, 2)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.CANS, new List<Vector2Int>
			{
				new Vector2Int(2, 2)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_B, new List<Vector2Int>
			{
				new Vector2Int(2, 2)
			});
			shapes.Add(PlayObjectBaseLogic.PlayObjectType.BOWLING, new List<Vector2Int>
			{
				new Vector2Int(2, 2)
			});
			for (int i = 0; i < groups.Count; i++)
			{
				List<Tile> tiles = groups[i];
				PlayObjectBaseLogic.PlayObjectType type = types[i];
				if (splitTypes.Contains(type))
				{
					List<Vector2Int> sizes = shapes[type];
					for (int j = 0; j < sizes.Count; j++)
					{
						Vector2Int size = sizes[j];
						// Holds the anchor and matched neighbors; only the missing counter below
						// decides success.
						Tile[,] grid = new Tile[size.x, size.y];
						for (int k = 0; k < tiles.Count; k++)
						{
							Tile anchor = tiles[k];
							grid[0, 0] = anchor;
							List<Tile> remaining = new List<Tile>(tiles.ToArray());
							List<Tile> piece = new List<Tile>();
							// Number of other cells the rectangle still needs; for a 3×2 wall it
							// starts at 5, for 1×1 it starts at 0.
							int missing = size.x * size.y - 1;
							// Walks backwards so RemoveAt(l) leaves lower indices unchanged,
							// keeping remaining[l] equal to tiles[l] for every later step.
							for (int l = remaining.Count - 1; l >= 0; l--)
							{
								Tile other = tiles[l];
								int dx = other.GetX() - anchor.GetX();
								int dy = other.GetY() - anchor.GetY();
								// dx + dy >= 1 excludes the anchor itself; the other checks keep
								// the offset inside the rectangle to the anchor's right and below
								// it.
								if (dx + dy >= 1 && dx < grid.GetLength(0) && dy < grid.GetLength(1) && dx >= 0 && dy >= 0)
								{
									grid[dx, dy] = other;
									missing--;
									piece.Add(remaining[l]);
									remaining.RemoveAt(l);
								}
							}
							// A full rectangle: for 2×2 the three cells at (1,0), (0,1) and (1,1)
							// from the anchor were all found.
							if (missing == 0)
							{
								piece.Add(anchor);
								// Swaps the anchor into index 0 and moves the earlier first
								// element to the end, since CreateBoard reads each group's first
								// tile for its type and starting origin.
								piece[piece.Count - 1] = piece[0];
								piece[0] = anchor;
								remaining.Remove(anchor);
								tiles = remaining;
								// The next search runs over the leftover tiles only, with k reset
								// so the increment restarts it from index 0; the same size keeps
								// being tried until no anchor fits.
								k = -1;
								result.Add(piece);
							}
						}
					}
				}
				else
				{
					// Non-split groups are kept as the same list object.
					result.Add(tiles);
				}
			}
			return result;
		}

		/// <summary>
		/// On tutorial boards, recolors freshly dropped normal cubes so none repeats a neighbor's
		/// color, then tries to give one of them a color that forms a connected group. It returns
		/// true once such a recolor is kept and false otherwise, including on non-tutorial boards.
		/// </summary>
		public bool ManipulateFallingTiles(List<PlayObjectBaseLogic> newNormalCubesList)
		{
			if (GameHandler.LevelNumber >= 5 || !Common.CanShowTutorial())
			{
				return false;
			}
			List<Tile> tiles = new List<Tile>();
			for (int i = 0; i < newNormalCubesList.Count; i++)
			{
				tiles.Add(newNormalCubesList[i].CurrentTile);
			}
			// First the new cubes are spread out with no cells held fixed, so any match that
			// follows comes from the single change made below.
			this.ManipulateTileNoMatch(tiles, new List<Tile>());
			Dictionary<List<Tile>, PlayObjectBaseLogic.PlayObjectColor> candidates = new Dictionary<List<Tile>, PlayObjectBaseLogic.PlayObjectColor>();
			Dictionary<List<Tile>, PlayObjectBaseLogic.PlayObjectColor> objectiveCandidates = new Dictionary<List<Tile>, PlayObjectBaseLogic.PlayObjectColor>();
			for (int j = 0; j < newNormalCubesList.Count; j++)
			{
				Tile tile = newNormalCubesList[j].CurrentTile;
				Dictionary<PlayObjectBaseLogic.PlayObjectColor, int> colorCounts = new Dictionary<PlayObjectBaseLogic.PlayObjectColor, int>();
				for (int k = 0; k < tile.Neighbors.Count; k++)
				{
					// Counts normal-cube colors among the tile's neighbors; a neighbor with no
					// touchable object is skipped.
					PlayObjectBaseLogic neighbor = tile.Neighbors[k].GetTouchableObject(true);
					if (neighbor != null && neighbor.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
					{
						if (!colorCounts.ContainsKey(neighbor.SubType))
						{
							colorCounts.Add(neighbor.SubType, 0);
						}
						colorCounts[neighbor.SubType]++;
					}
				}
				foreach (PlayObjectBaseLogic.PlayObjectColor color in colorCounts.Keys)
				{
					// Each color seen on fewer than four neighbors becomes a candidate for this
					// tile.
					if (colorCounts[color] < 4)
					{
						// Every key is a new list, so one tile can appear once per color and never
						// collides with another key.
						candidates.Add(new List<Tile>
						{
							tile
						}, color);
						// One entry is added per unfinished objective that asks for normal cubes
						// of this color.
						foreach (ObjectiveCalculater objective in LevelObjectives.instance.AnalizedObjectives)
						{
							if (!objective.IsCompleted() && objective.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE && objective.SubType == color)
							{
								objectiveCandidates.Add(new List<Tile>
								{
									tile
								}, color);
							}
						}
					}
				}
			}
			if (candidates.Count == 0)
			{
				return false;
			}
			// When objective colors are on offer, only they are tried; the general candidates are
			// used only when there are none.
			if (objectiveCandidates.Count > 0)
			{
				bool retry = true;
				while (retry && objectiveCandidates.Count > 0)
				{
					retry = false;
					// The random index is counted down through the keys in enumeration order to
					// select one entry.
					int index = RandomManager.GetRandom(0, objectiveCandidates.Count);
					foreach (List<Tile> key in objectiveCandidates.Keys)
					{
						if (index == 0)
						{
							PlayObjectBaseLogic mainObject = key[0].GetMainObject();
							PlayObjectBaseLogic.PlayObjectColor previousColor = mainObject.SubType;
							mainObject.SubType = objectiveCandidates[key];
							List<Tile> connectedTiles = GameHandler.instance.GetConnectedTiles(mainObject.CurrentTile);
							// The recolor is kept only if the connected set for the cube holds at
							// least two tiles.
							if (connectedTiles.Count >= 2)
							{
								return true;
							}
							// A failed try restores the previous color and drops that candidate,
							// so each is tried once.
							mainObject.SubType = previousColor;
							objectiveCandidates.Remove(key);
							retry = true;
							// Leaving the foreach right after Remove avoids continuing to
							// enumerate a dictionary that has just changed, which would throw.
							break;
						}
						index--;
					}
				}
			}
			else
			{
				bool retry = true;
				while (retry && candidates.Count > 0)
				{
					retry = false;
					int index = RandomManager.GetRandom(0, candidates.Count);
					foreach (List<Tile> key in candidates.Keys)
					{
						if (index == 0)
						{
							PlayObjectBaseLogic mainObject = key[0].GetMainObject();
							PlayObjectBaseLogic.PlayObjectColor previousColor = mainObject.SubType;
							mainObject.SubType = candidates[key];
							List<Tile> connectedTiles = GameHandler.instance.GetConnectedTiles(mainObject.CurrentTile);
							if (connectedTiles.Count >= 2)
							{
								return true;
							}
							mainObject.SubType = previousColor;
							candidates.Remove(key);
							retry = true;
							break;
						}
						index--;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets color A on up to count tiles in a fixed order around (4,4): the centre, then up,
		/// down, left and right by one, then up and down by two, then left and right by two. For
		/// count 5 this is a plus sign of radius one. Tiles without a main object are still
		/// returned.
		/// </summary>
		private List<Tile> CreateMatchInCenter(int count)
		{
			List<Tile> tiles = new List<Tile>();
			for (int i = 0; i < count; i++)
			{
				int x = 4;
				int y = 4;
				if (i == 1)
				{
					y--;
				}
				if (i == 2)
				{
					y++;
				}
				if (i == 3)
				{
					x--;
				}
				if (i == 4)
				{
					x++;
				}
				if (i == 5)
				{
					y -= 2;
				}
				if (i == 6)
				{
					y += 2;
				}
				if (i == 7)
				{
					x -= 2;
				}
				if (i == 8)
				{
					x += 2;
				}
				// Coordinates stay within 2..6, so GetTile never returns null here.
				Tile tile = Board.GetTile(x, y, false);
				if (tile.GetMainObject() != null)
				{
					tile.GetMainObject().SubType = PlayObjectBaseLogic.PlayObjectColor.A;
				}
				tiles.Add(tile);
			}
			return tiles;
		}

		/// <summary>
		/// Recolors the normal cubes on the given tiles so each differs from the main object above
		/// it (j - 1) and to its left (i - 1). Cells are scanned in increasing i and j, so those
		/// neighbors already have their final colors. Cells below or to the right are checked only
		/// when they sit in ignoreTiles, because those never change. Always returns true.
		/// </summary>
		private bool ManipulateTileNoMatch(List<Tile> manipulateTiles, List<Tile> ignoreTiles)
		{
			for (int i = 0; i < Board.MaxBoardCells; i++)
			{
				for (int j = 0; j < Board.MaxBoardCells; j++)
				{
					Tile tile = this.BoardTiles[i][j];
					// Ignored tiles keep their color even when they are also in the manipulate
					// list.
					if (!ignoreTiles.Contains(tile))
					{
						if (manipulateTiles.Contains(tile))
						{
							for (int k = 0; k < tile.ObjectsInTile.Count; k++)
							{
								PlayObjectBaseLogic cube = tile.ObjectsInTile[k];
								if (cube.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
								{
									// Off-board neighbors are null and add NON, which is forbidden
									// anyway.
									PlayObjectBaseLogic previousYObject = (Board.GetTile(i, j - 1, false) == null) ? null : Board.GetTile(i, j - 1, false).GetMainObject();
									PlayObjectBaseLogic previousXObject = (Board.GetTile(i - 1, j, false) == null) ? null : Board.GetTile(i - 1, j, false).GetMainObject();
									List<PlayObjectBaseLogic.PlayObjectColor> forbiddenColors = new List<PlayObjectBaseLogic.PlayObjectColor>
									{
										PlayObjectBaseLogic.PlayObjectColor.NON,
										(previousYObject == null) ? PlayObjectBaseLogic.PlayObjectColor.NON : previousYObject.SubType,
										(previousXObject == null) ? PlayObjectBaseLogic.PlayObjectColor.NON : previousXObject.SubType
									};
									PlayObjectBaseLogic nextYObject = (Board.GetTile(i, j + 1, false) == null) ? null : Board.GetTile(i, j + 1, false).GetMainObject();
									PlayObjectBaseLogic nextXObject = (Board.GetTile(i + 1, j, false) == null) ? null : Board.GetTile(i + 1, j, false).GetMainObject();
									if (nextYObject != null && ignoreTiles.Contains(nextYObject.CurrentTile))
									{
										forbiddenColors.Add(nextYObject.SubType);
									}
									if (nextXObject != null && ignoreTiles.Contains(nextXObject.CurrentTile))
									{
										forbiddenColors.Add(nextXObject.SubType);
									}
									// Caps the search when every color is forbidden; for example
									// with MaxColor 2, colors 1 and 2 on the two earlier
									// neighbors; the cube then keeps the last color tried and an
									// error is logged.
									int safety = 1000;
									int nextColor = (int)cube.SubType;
									while (forbiddenColors.Contains(cube.SubType))
									{
										safety--;
										if (safety == 0)
										{
											Debug.LogError("SAFTEY");
											break;
										}
										// Cycles from the current color upward and wraps back to 1
										// after MaxColor. With MaxColor 4, current 2, and 2 and 3
										// forbidden: the first pass writes 2 again, the next
										// writes 3, the next writes 4 and the loop ends.
										if (nextColor == 0)
										{
											nextColor = 1;
										}
										if (nextColor > GameHandler.instance.MaxColor)
										{
											nextColor = 1;
										}
										cube.SubType = (PlayObjectBaseLogic.PlayObjectColor)nextColor;
										nextColor++;
									}
								}
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Picks the color an object starts with: a random color for plain and color-changing
		/// cubes, a fixed color derived from the enum id for the listed id ranges, and NON for
		/// every other type.
		/// </summary>
		private PlayObjectBaseLogic.PlayObjectColor GetSubByMain(PlayObjectBaseLogic.PlayObjectType mainType)
		{
			PlayObjectBaseLogic.PlayObjectColor color = PlayObjectBaseLogic.PlayObjectColor.NON;
			int typeId = (int)mainType;
			if (mainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || mainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY || mainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR)
			{
				// Adding 1 shifts the random draw into the 1-based color numbering, the same range
				// ManipulateTileNoMatch cycles through.
				color = (PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetBoardCreationRandom(0, GameHandler.instance.MaxColor) + 1);
			}
			else if (typeId >= 1001 && typeId <= 1006)
			{
				// Each range maps its first id to color 1; for example 1003 gives 3, 1009 gives
				// 1009 - 1007 = 2 and 1017 gives 1 + 2 = 3.
				color = (PlayObjectBaseLogic.PlayObjectColor)(typeId - 1000);
			}
			else if (typeId >= 1008 && typeId <= 1013)
			{
				color = (PlayObjectBaseLogic.PlayObjectColor)(typeId - 1007);
			}
			else if (typeId >= 1015 && typeId <= 1020)
			{
				color = (PlayObjectBaseLogic.PlayObjectColor)(1 + (typeId - 1015));
			}
			else if (typeId >= 1021 && typeId <= 1026)
			{
				color = (PlayObjectBaseLogic.PlayObjectColor)(1 + (typeId - 1021));
			}
			else if (typeId >= 1035 && typeId <= 1038)
			{
				color = (PlayObjectBaseLogic.PlayObjectColor)(1 + (typeId - 1035));
			}
			else if (typeId >= 1044 && typeId <= 1048)
			{
				color = (PlayObjectBaseLogic.PlayObjectColor)(1 + (typeId - 1044));
			}
			else if (typeId >= 1067 && typeId <= 1071)
			{
				color = (PlayObjectBaseLogic.PlayObjectColor)(1 + (typeId - 1067));
			}
			else if (typeId >= 1074 && typeId <= 1078)
			{
				color = (PlayObjectBaseLogic.PlayObjectColor)(1 + (typeId - 1074));
			}
			else if (typeId >= 1082 && typeId <= 1086)
			{
				color = (PlayObjectBaseLogic.PlayObjectColor)(1 + (typeId - 1082));
			}
			else if (typeId >= 1091 && typeId <= 1095)
			{
				color = (PlayObjectBaseLogic.PlayObjectColor)(1 + (typeId - 1091));
			}
			return color;
		}

		/// <summary>
		/// Creates the logic object, places it on the tile and sets its types, then optionally
		/// builds UI and fires OnCreate. customID is passed to the factory and also stored on the
		/// object.
		/// </summary>
		public PlayObjectBaseLogic CommonCreateNewPlayObject(Tile tile, PlayObjectBaseLogic.PlayObjectType mainType, PlayObjectBaseLogic.PlayObjectColor subType, bool disableEvents, bool createUI, int customID = 0, bool createdFromSaveState = false)
		{
			// The object comes from the type switch, which returns null for unlisted types; then
			// nothing is created.
			PlayObjectBaseLogic playObjectBaseLogic = Board.CreatePlayObject<PlayObjectBaseLogic>(mainType, customID);
			if (playObjectBaseLogic != null)
			{
				playObjectBaseLogic.customID = customID;
				playObjectBaseLogic.createdFromSaveState = createdFromSaveState;
				playObjectBaseLogic.SetTile(tile);
				playObjectBaseLogic.SetTypes(mainType, subType);
				// UI is built only on request and never in logic-only runs; without a tile it is
				// created but not positioned.
				if (!GameHandler.instance.OnlyLogic && createUI)
				{
					PlayObjectBaseUI playObjectBaseUI = playObjectBaseLogic.CreatePlayObjectUI();
					playObjectBaseUI.OnCreate(playObjectBaseLogic);
					playObjectBaseUI.Init();
					if (tile != null)
					{
						playObjectBaseUI.Position(GraphicHelper.GetPositionInBoardLocal(tile.GetX(), tile.GetY()));
					}
				}
			}
			// OnCreate runs after the tile and types are set, so it can read them; CreateBoard
			// leaves events enabled.
			if (!disableEvents && playObjectBaseLogic != null)
			{
				playObjectBaseLogic.OnCreate();
			}
			return playObjectBaseLogic;
		}

		/// <summary>
		/// Linear search of TileDatas by coordinates; an unlisted cell gets a new TileData marked
		/// as existing, so level data only needs to list cells that differ from that.
		/// </summary>
		private TileData GetTileData(int x, int y)
		{
			for (int i = 0; i < this.TileDatas.Count; i++)
			{
				if (this.TileDatas[i].X == x && this.TileDatas[i].Y == y)
				{
					return this.TileDatas[i];
				}
			}
			return new TileData
			{
				X = x,
				Y = y,
				Exist = true
			};
		}

		/// <summary>
		/// Tile size in BoardParent's local units, from its width split into nine cells.
		/// </summary>
		public float GetTileSize()
		{
			return this.BoardParent.sizeDelta.x / Board.MaxBoardCells;
		}

		/// <summary>
		/// World-space tile size from the parent's corners: index 0 is bottom-left and index 2 is
		/// top-right, so their x difference is the full width.
		/// </summary>
		public float GetWorldTileSize()
		{
			Vector3[] corners = new Vector3[4];
			this.BoardParent.GetWorldCorners(corners);
			float width = corners[2].x - corners[0].x;
			return width / Board.MaxBoardCells;
		}

		/// <summary>
		/// Returns null for coordinates outside 0..8; with ignoreDisable it also returns null for
		/// tiles marked as not existing.
		/// </summary>
		public static Tile GetTile(int x, int y, bool ignoreDisable = false)
		{
			if (x < 0 || x > 8 || y < 0 || y > 8)
			{
				return null;
			}
			if (ignoreDisable && !Board.instance.BoardTiles[x][y].IsExist())
			{
				return null;
			}
			return Board.instance.BoardTiles[x][y];
		}

		/// <summary>
		/// Returns every tile in columns x - offset through x + offset, skipping columns off the
		/// board; x = 0 with offset 1 gives columns 0 and 1, eighteen tiles. Non-existing tiles are
		/// included.
		/// </summary>
		public List<Tile> GetRowX(int x, int offset = 0)
		{
			List<Tile> tiles = new List<Tile>();
			for (int i = -offset; i <= offset; i++)
			{
				if (this.BoardTiles.Count > x + i)
				{
					if (0 <= x + i)
					{
						for (int j = 0; j < this.BoardTiles[x + i].Count; j++)
						{
							tiles.Add(this.BoardTiles[x + i][j]);
						}
					}
				}
			}
			return tiles;
		}

		/// <summary>
		/// Returns the tiles in rows y - offset through y + offset across every column, column by
		/// column; row bounds come from the first column's length.
		/// </summary>
		public List<Tile> GetRowY(int y, int offset = 0)
		{
			List<Tile> tiles = new List<Tile>();
			for (int i = 0; i < this.BoardTiles.Count; i++)
			{
				for (int j = -offset; j <= offset; j++)
				{
					if (this.BoardTiles[0].Count > y + j)
					{
						if (0 <= y + j)
						{
							tiles.Add(this.BoardTiles[i][y + j]);
						}
					}
				}
			}
			return tiles;
		}

		/// <summary>
		/// Returns the square of side 2 × distance + 1 around the centre, itself included, clipped
		/// at the edges: distance 1 gives nine tiles in the middle and four in a corner.
		/// Non-existing tiles are included.
		/// </summary>
		public List<Tile> GetAroundTiles(Tile center, int distance)
		{
			List<Tile> tiles = new List<Tile>();
			for (int i = -distance; i <= distance; i++)
			{
				for (int j = -distance; j <= distance; j++)
				{
					int x = center.GetX() + i;
					int y = center.GetY() + j;
					Tile tile = Board.GetTile(x, y, false);
					if (tile != null)
					{
						tiles.Add(tile);
					}
				}
			}
			return tiles;
		}

		/// <summary>
		/// Non-wall tiles whose main object is a cube of the given color, plus any whose main
		/// object was flagged by this hitter.
		/// </summary>
		public List<Tile> GetTilesOfColor(PlayObjectBaseLogic.PlayObjectColor color, PlayObjectBaseLogic hitter = null)
		{
			List<Tile> tiles = new List<Tile>();
			for (int i = 0; i < this.BoardTiles.Count; i++)
			{
				for (int j = 0; j < this.BoardTiles[i].Count; j++)
				{
					PlayObjectBaseLogic mainObject = this.BoardTiles[i][j].GetMainObject();
					if (mainObject != null)
					{
						if (!this.BoardTiles[i][j].IsWall())
						{
							bool isColorCube = mainObject.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || mainObject.MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR;
							// The flag clause only matches a non-null hitter, so a call without
							// one returns color matches alone.
							if ((isColorCube && mainObject.SubType == color) || (mainObject.flagForColorDestroy == hitter && mainObject.flagForColorDestroy != null))
							{
								tiles.Add(this.BoardTiles[i][j]);
							}
						}
					}
				}
			}
			return tiles;
		}

		/// <summary>
		/// Every tile whose main object is a normal cube; unlike GetAllTiles, no wall check is
		/// made.
		/// </summary>
		public List<Tile> GetTilesAllColors(bool onlyNormalCubes)
		{
			List<Tile> tiles = new List<Tile>();
			for (int i = 0; i < this.BoardTiles.Count; i++)
			{
				for (int j = 0; j < this.BoardTiles[i].Count; j++)
				{
					PlayObjectBaseLogic mainObject = this.BoardTiles[i][j].GetMainObject();
					if (mainObject != null)
					{
						bool isNormalCube = mainObject.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE;
						if (isNormalCube)
						{
							tiles.Add(this.BoardTiles[i][j]);
						}
					}
				}
			}
			return tiles;
		}

		/// <summary>
		/// Every non-wall tile that holds a main object; CreateBoard passes this to the tutorial
		/// recoloring.
		/// </summary>
		public List<Tile> GetAllTiles()
		{
			List<Tile> tiles = new List<Tile>();
			for (int i = 0; i < this.BoardTiles.Count; i++)
			{
				for (int j = 0; j < this.BoardTiles[i].Count; j++)
				{
					PlayObjectBaseLogic mainObject = this.BoardTiles[i][j].GetMainObject();
					if (mainObject != null)
					{
						if (!this.BoardTiles[i][j].IsWall())
						{
							tiles.Add(this.BoardTiles[i][j]);
						}
					}
				}
			}
			return tiles;
		}

		/// <summary>
		/// Tiles whose main object reports itself as a boost.
		/// </summary>
		public List<Tile> GetTilesAllBoosts()
		{
			List<Tile> tiles = new List<Tile>();
			for (int i = 0; i < this.BoardTiles.Count; i++)
			{
				for (int j = 0; j < this.BoardTiles[i].Count; j++)
				{
					PlayObjectBaseLogic mainObject = this.BoardTiles[i][j].GetMainObject();
					if (mainObject != null)
					{
						if (mainObject.GetIsBoost())
						{
							tiles.Add(this.BoardTiles[i][j]);
						}
					}
				}
			}
			return tiles;
		}

		/// <summary>
		/// Tiles whose main object has exactly this type.
		/// </summary>
		public List<Tile> GetTilesOfMainType(PlayObjectBaseLogic.PlayObjectType type)
		{
			List<Tile> tiles = new List<Tile>();
			for (int i = 0; i < this.BoardTiles.Count; i++)
			{
				for (int j = 0; j < this.BoardTiles[i].Count; j++)
				{
					PlayObjectBaseLogic mainObject = this.BoardTiles[i][j].GetMainObject();
					if (mainObject != null)
					{
						if (mainObject.MainType == type)
						{
							tiles.Add(this.BoardTiles[i][j]);
						}
					}
				}
			}
			return tiles;
		}

		/// <summary>
		/// Maps a type to a new logic object; types sharing a class, such as the six LEGO colors,
		/// get the same class. T must accept the created object, or the cast through object fails
		/// at run time.
		/// </summary>
		public static T CreatePlayObject<T>(PlayObjectBaseLogic.PlayObjectType typeId, int customID)
		{
			switch (typeId)
			{
			case PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE:
			{
				NormalCubeLogic playObject = new NormalCubeLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL:
			case PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL:
			{
				MissleLogic playObject = new MissleLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BOMB:
			{
				BombLogic playObject = new BombLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY:
			{
				ColorDestroyLogic playObject = new ColorDestroyLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BUBBLE:
			{
				BubbleLogic playObject = new BubbleLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BOX:
			{
				BoxLogic playObject = new BoxLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.FRONT_ICE:
			{
				FrontIceLogic playObject = new FrontIceLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.JAIL:
			{
				JailLogic playObject = new JailLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.LEGO_WHITE:
			{
				LegoWhiteLogic playObject = new LegoWhiteLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_A:
			case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_B:
			case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_C:
			case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_D:
			case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_E:
			case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_F:
			{
				LegoColorLogic playObject = new LegoColorLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.SPREADING:
			{
				SpreadingLogic playObject = new SpreadingLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.TOY:
			{
				ToyLogic playObject = new ToyLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR:
			{
				ChangeColorCubeLogic playObject = new ChangeColorCubeLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.JAR_ALL_COLOR:
			{
				JarAllColorLogic playObject = new JarAllColorLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_A:
			case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_B:
			case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_C:
			case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_D:
			case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_E:
			case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_F:
			{
				JarColorLogic playObject = new JarColorLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_A:
			case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_B:
			case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_C:
			case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_D:
			case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_E:
			case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_F:
			{
				CubeMissleLogic playObject = new CubeMissleLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_A:
			case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_B:
			case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_C:
			case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_D:
			case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_E:
			case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_F:
			{
				CubeBombLogic playObject = new CubeBombLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR:
			{
				BossBottlesColorLogic playObject = new BossBottlesColorLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.CANS:
			{
				BossCansLogic playObject = new BossCansLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BOWLING:
			{
				BossBowlingLogic playObject = new BossBowlingLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_A:
			{
				BossCharacterALogic playObject = new BossCharacterALogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BUBBLE_MACHINE:
			{
				BubblesMachineLogic playObject = new BubblesMachineLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.ICE_MACHINE:
			{
				IceMachineLogic playObject = new IceMachineLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.DIAMOND_VALUT:
			{
				DiamondVaultLogic playObject = new DiamondVaultLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BIRD_CLOCK_HOUSE:
			{
				BirdClockHouseLogic playObject = new BirdClockHouseLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.SOAP_A:
			{
				SoapALogic playObject = new SoapALogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.SOAP_B:
			{
				SoapBLogic playObject = new SoapBLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.TOASTER_ALL_COLORS:
			{
				ToasterAllColorsLogic playObject = new ToasterAllColorsLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.TOASTER_COLOR_A:
			case PlayObjectBaseLogic.PlayObjectType.TOASTER_COLOR_B:
			case PlayObjectBaseLogic.PlayObjectType.TOASTER_COLOR_C:
			case PlayObjectBaseLogic.PlayObjectType.TOASTER_COLOR_D:
			{
				ToasterColorLogic playObject = new ToasterColorLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.RABIT_HAT:
			{
				RabitHatLogic playObject = new RabitHatLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BOOST_CRATE:
			{
				BoostCrateLogic playObject = new BoostCrateLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.PENGUINE_ICE:
			{
				PenguineIceLogic playObject = new PenguineIceLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.MOVING_PIG:
			{
				MovingPigLogic playObject = new MovingPigLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.TOY_MACHINE:
			{
				ToyMachineLogic playObject = new ToyMachineLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.CHICK_EGG:
			{
				ChickEggLogic playObject = new ChickEggLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_A:
			case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_B:
			case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_C:
			case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_D:
			case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_E:
			{
				CrystalBallLogic playObject = new CrystalBallLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.MONEY_VAULT:
			{
				MoneyVaultLogic playObject = new MoneyVaultLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BALL:
			{
				BallLogic playObject = new BallLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BALL_MACHINE:
			{
				BallMachineLogic playObject = new BallMachineLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.DUCK:
			{
				DuckLogic playObject = new DuckLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.CHOCOLATE_EGG:
			{
				ChocolateEggLogic playObject = new ChocolateEggLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.CHOCOLATE_EGG_MACHINE:
			{
				ChocolateEggMachineLogic playObject = new ChocolateEggMachineLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BOMB_CRATE:
			{
				BombCrateLogic playObject = new BombCrateLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.SHAVSHEVET:
			{
				ShavshevetLogic playObject = new ShavshevetLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.HELICOPTER:
			{
				HelicopterLogic playObject = new HelicopterLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.SPACESHIP:
			{
				SpaceshipLogic playObject = new SpaceshipLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_B:
			{
				BossCharacterBLogic playObject = new BossCharacterBLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.COLOR_BOTTLE:
			{
				ColorBottleLogic playObject = new ColorBottleLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.PINK_CANDY:
			{
				PinkCandyLogic playObject = new PinkCandyLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.CLAM:
			{
				ClamLogic playObject = new ClamLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.ORANGE_JAR:
			{
				OrangeJarLogic playObject = new OrangeJarLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BALLOON_MACHINE:
			{
				BallonsMachineLogic playObject = new BallonsMachineLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BALLOON_A:
			case PlayObjectBaseLogic.PlayObjectType.BALLOON_B:
			case PlayObjectBaseLogic.PlayObjectType.BALLOON_C:
			case PlayObjectBaseLogic.PlayObjectType.BALLOON_D:
			case PlayObjectBaseLogic.PlayObjectType.BALLOON_E:
			{
				BallonsLogic playObject = new BallonsLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.KIWI:
			{
				KiwiLogic playObject = new KiwiLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.MOLE:
			{
				MoleLogic playObject = new MoleLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_A:
			case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_B:
			case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_C:
			case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_D:
			case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_E:
			{
				ColorBoxLogic playObject = new ColorBoxLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.BIRD_HEART_HOUSE:
			{
				BirdHeartHouseLogic playObject = new BirdHeartHouseLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.JELLY:
			{
				JellyLogic playObject = new JellyLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.LIGHTBULB:
			{
				LightbulbLogic playObject = new LightbulbLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_A:
			case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_B:
			case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_C:
			case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_D:
			case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_E:
			{
				RocketshipLogic playObject = new RocketshipLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.COLOR_RINGS:
			{
				BossRingsLogic playObject = new BossRingsLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.SQUIDE:
			{
				SquideLogic playObject = new SquideLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.CHAINS:
			{
				ChainsLogic playObject = new ChainsLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.WALL_A:
			case PlayObjectBaseLogic.PlayObjectType.WALL_B:
			case PlayObjectBaseLogic.PlayObjectType.WALL_C:
			case PlayObjectBaseLogic.PlayObjectType.WALL_D:
			case PlayObjectBaseLogic.PlayObjectType.WALL_E:
				// customID carries the piece size from CreateBoard, so a 2×2 wall piece (4 tiles)
				// builds Wall2Logic and a 3×2 piece (6 tiles) builds Wall3Logic.
				if (customID == 4)
				{
					Wall2Logic playObject = new Wall2Logic();
					return (T)((object)playObject);
				}
				else
				{
					Wall3Logic playObject = new Wall3Logic();
					return (T)((object)playObject);
				}
			case PlayObjectBaseLogic.PlayObjectType.JAR_LINE_BOXS:
			{
				JarLineBoxesLogic playObject = new JarLineBoxesLogic();
				return (T)((object)playObject);
			}
			case PlayObjectBaseLogic.PlayObjectType.LIGHT_WALL:
			{
				LightWallLogic playObject = new LightWallLogic();
				return (T)((object)playObject);
			}
			}
			// Unlisted types yield default(T), which CommonCreateNewPlayObject treats as nothing
			// created.
			return default(T);
		}

		/// <summary>
		/// The 18 types that span several tiles; only these are grouped, split and created once per
		/// piece in CreateBoard.
		/// </summary>
		public static bool IsMultiTileObject(PlayObjectBaseLogic.PlayObjectType type)
		{
			return type == PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR || type == PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_A || type == PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_B || type == PlayObjectBaseLogic.PlayObjectType.BOWLING || type == PlayObjectBaseLogic.PlayObjectType.CANS || type == PlayObjectBaseLogic.PlayObjectType.JAR_LINE_BOXS || type == PlayObjectBaseLogic.PlayObjectType.LIGHT_WALL || type == PlayObjectBaseLogic.PlayObjectType.WALL_A || type == PlayObjectBaseLogic.PlayObjectType.WALL_B || type == PlayObjectBaseLogic.PlayObjectType.WALL_C || type == PlayObjectBaseLogic.PlayObjectType.WALL_D || type == PlayObjectBaseLogic.PlayObjectType.WALL_E || type == PlayObjectBaseLogic.PlayObjectType.COLOR_RINGS || type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_A || type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_B || type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_C || type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_D || type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_E;
		}

		/// <summary>
		/// Four-way flood fill that adds every connected tile holding the type on its main or front
		/// layer; it ignores the Exist flag and stops at the board edge and at tiles already
		/// collected.
		/// </summary>
		public void SearchRecursiveMultiTile(PlayObjectBaseLogic.PlayObjectType type, int x, int y, List<Tile> tileList)
		{
			Tile tile = Board.GetTile(x, y, false);
			if (tile == null)
			{
				return;
			}
			TileData tileData = tile.tileData;
			PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(tileData.MainPlayObject);
			PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(tileData.FrontPlayObject);
			// The Contains check is what ends the recursion, since every tile is added before its
			// neighbors are visited.
			if ((mainType != type && frontType != type) || tileList.Contains(tile))
			{
				return;
			}
			tileList.Add(tile);
			this.SearchRecursiveMultiTile(type, x + 1, y, tileList);
			this.SearchRecursiveMultiTile(type, x - 1, y, tileList);
			this.SearchRecursiveMultiTile(type, x, y + 1, tileList);
			this.SearchRecursiveMultiTile(type, x, y - 1, tileList);
		}

		/// <summary>
		/// Boss objects are chosen from the level number rather than the data: level % 3 of 0 gives
		/// BOSS_BOTTLE_COLOR, 1 gives CANS and 2 gives BOWLING, so levels 6, 7 and 8 get them in
		/// that order. BIRD_CLOCK_HOUSE becomes DUCK; other types pass through.
		/// </summary>
		public static PlayObjectBaseLogic.PlayObjectType GetOverrideType(PlayObjectBaseLogic.PlayObjectType mainType)
		{
			if (mainType == PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR || mainType == PlayObjectBaseLogic.PlayObjectType.CANS || mainType == PlayObjectBaseLogic.PlayObjectType.BOWLING)
			{
				int levelNumber = GameHandler.LevelNumber;
				if (levelNumber % 3 == 0)
				{
					return PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR;
				}
				if (levelNumber % 3 == 1)
				{
					return PlayObjectBaseLogic.PlayObjectType.CANS;
				}
				return PlayObjectBaseLogic.PlayObjectType.BOWLING;
			}
			else
			{
				if (mainType != PlayObjectBaseLogic.PlayObjectType.BIRD_CLOCK_HOUSE)
				{
					return mainType;
				}
				return PlayObjectBaseLogic.PlayObjectType.DUCK;
			}
		}

		/// <summary>
		/// Set in Awake; the static GetTile and every static caller rely on it.
		/// </summary>
		public static Board instance;

		/// <summary>
		/// Side length of the square grid; GetTile's hard-coded bounds of 0 and 8 match it.
		/// </summary>
		public const int MaxBoardCells = 9;

		/// <summary>
		/// Parent rectangle of the board; its width sets the tile size and SetBoardSize moves it to
		/// centre the occupied cells.
		/// </summary>
		public RectTransform BoardParent;

		/// <summary>
		/// Instantiated once per cell the first time CreateBoard needs that cell.
		/// </summary>
		public GameObject TilePrefab;

		public GameObject EmptyImage;

		/// <summary>
		/// World position last assigned to BoardParent by SetBoardSize.
		/// </summary>
		public Vector3 boardNewPos;

		/// <summary>
		/// Grid of tiles indexed [x][y], filled column by column up to 9×9 and kept between Create
		/// calls.
		/// </summary>
		public List<List<Tile>> BoardTiles = new List<List<Tile>>();

		/// <summary>
		/// Level cells looked up by GetTileData; the booster pass edits these entries in place.
		/// </summary>
		public List<TileData> TileDatas = new List<TileData>();

		/// <summary>
		/// Becomes true once a toy machine is placed on the board and stays true until the next
		/// Awake.
		/// </summary>
		public bool dont_falld_down_toy;
	}
}
