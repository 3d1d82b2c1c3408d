/*
 * Composes one map texture out of tile textures blended through mask textures. Startup must
 * succeed first: it loads every mask once and derives three reoriented copies of each. Load then
 * reads, for each map cell, a base tile name and a count of overlay entries; each entry has a tile
 * name, a mask path and a direction. The base tile is drawn opaque into the cell's 64x64 pixel
 * block, and each overlay is blended over it through the chosen mask orientation. Tiles are cached
 * in _tiles only during one Load and released at its end. The result stays in MapTexture until the
 * next Load destroys it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MapTexMaker
{
    public enum Mask
    {
        kRoad,
        kSmallBoundary,
        kLargeBoundary,
        kSeparation,
        kEtc,

        kLength
    }

    public enum Dir
    {
        k0,
        k90,
        k180,
        k270,

        kLength
    }

    /// <summary>
    /// The identifier is the name the tile was loaded under, which LoadTile uses as its cache key.
    /// </summary>
    private class TileInfo
    {
        public string identifier = null;
        public Texture2D tile = null;

        public TileInfo()
        {
        }
        
        public bool Load(string fileName)
        {
            identifier = fileName;

            tile = Resources.Load("Textures/Tiles/" + fileName) as Texture2D;

            return (tile != null);
        }

        public void OnDestroy()
        {
            identifier = null;
            tile = null;
        }
    }

    /// <summary>
    /// Holds one mask in four orientations indexed by Dir. Index 0 is the loaded texture, and
    /// indices 1 to 3 are built by placing its pixels in other orders.
    /// </summary>
    private class MaskInfo
    {
        public string identifier = null;
        public Texture2D[] masks = new Texture2D[(int)Dir.kLength];
        
        public MaskInfo()
        {
        }

        public bool Load(string path)
        {
            identifier = path;

            //------------------------------------------------------------------
            masks[0] = Resources.Load("Textures/Masks/" + path) as Texture2D;

            if (masks[0] == null)
            {
                Debug.Log("Failed: masks[0] = Resources.Load(Textures/Masks/" + path + ") as Texture2D");
                return false;
            }
            
            // GetPixels returns pixels left to right, row by row from the bottom, so c[y * width +
            // x] is the source pixel (x, y).
            Color[] c = masks[0].GetPixels();

            if (c == null)
            {
                Debug.Log("Failed: c = masks[0].GetPixels()");
                return false;
            }

            //------------------------------------------------------------------
            for (int i = 1; i < masks.Length; i++)
            {
                // The derived masks copy the source's size and format and have no mipmaps.
                masks[i] = new Texture2D(masks[0].width, masks[0].height, masks[0].format, false);

                if (masks[i] == null)
                {
                    Debug.Log("Failed: masks[i] = new Texture2D(" + masks[0].width + ", " + masks[0].height + ", " + masks[0].format + ", false)");
                    return false;
                }
            }

            //------------------------------------------------------------------
            int index = 0;

            // Fills columns left to right, each from top to bottom, so for a square mask source
            // (x, y) lands at (y, height-1-x). Example for 2x2: source (1,0) goes to (0,0) and
            // source (0,1) goes to (1,1).
            for (int x = 0; x < masks[1].width; x++)
            {
                for (int y = masks[1].height - 1; y >= 0; y--)
                {
                    masks[1].SetPixel(x, y, c[index]);
                    index++;
                }
            }

            // Apply uploads the SetPixel changes to the GPU copy; without it the derived mask
            // would not be used in rendering.
            masks[1].Apply();

            index = 0;

            // Fills rows top to bottom, each right to left, which is the source order reversed.
            // Source (x, y) therefore lands at (width-1-x, height-1-y).
            for (int y = masks[2].height - 1; y >= 0; y--)
            {
                for (int x = masks[2].width - 1; x >= 0; x--)
                {
                    masks[2].SetPixel(x, y, c[index]);
                    index++;
                }
            }

            masks[2].Apply();

            index = 0;

            // Fills columns right to left, each from bottom to top, so for a square mask source
            // (x, y) lands at (width-1-y, x).
            for (int x = masks[3].width - 1; x >= 0; x--)
            {
                for (int y = 0; y < masks[3].height; y++)
                {
                    masks[3].SetPixel(x, y, c[index]);
                    index++;
                }
            }

            masks[3].Apply();

            return true;
        }
    }

    /// <summary>
    /// Created eagerly; the private constructor leaves this as the only instance.
    /// </summary>
    private static MapTexMaker _instance = new MapTexMaker();

    private bool _bInitialized = false;
    private List<TileInfo> _tiles = null;
    private MaskInfo[][] _masks = null;
    private Texture2D _mapTexture = null;

    private MapTexMaker()
    {
    }

    /// <summary>
    /// MASK_NAMES[i] is the Resources folder for mask group i, and MASK_COUNTS[i] is how many masks
    /// it holds. For example, Road loads "Road/01" through "Road/07". The "/0" prefix keeps names
    /// two digits only because every count is at most 9.
    /// </summary>
    private static readonly string[] MASK_NAMES = new string[(int)Mask.kLength]
    {
        "Road", "SmallBoundary", "LargeBoundary", "Separation", "Etc"
    };

    private static readonly int[] MASK_COUNTS = new int[(int)Mask.kLength]
    {
        7, 7, 9, 3, 5
    };

    public static MapTexMaker Instance
    {
        get { return _instance; }
    }

    public bool IsInitialized
    {
        get { return _bInitialized; }
    }

    public Texture2D MapTexture
    {
        get { return _mapTexture; }
    }

    /// <summary>
    /// Writes the 64x64 pixel block of cell (x, y). The source position starts at the block's pixel
    /// position modulo the tile size, so one large tile continues seamlessly across neighbouring
    /// cells. Example: a tile 128 wide at x = 3 gives currentX 192 and sourceX 192 % 128 = 64. The
    /// horizontal source position wraps to 0 at the tile width.
    /// </summary>
    private void Draw(int x, int y, TileInfo tile, Mask mask, int maskIndex, int dir)
    {
        Texture2D tileTexture = tile.tile;
        // Mask.kLength means no mask, and the tile pixels are copied opaquely over the block.
        Texture2D maskTexture = (mask == Mask.kLength) ? null : _masks[(int)mask][maskIndex].masks[dir];

        int currentX = x * 64;
        int backupDestX = currentX;
        int destY = y * 64;
        int sourceX = currentX % tileTexture.width;
        int backupSourceX = sourceX;
        int sourceY = destY % tileTexture.height;

        for (int j = 0; j < 64; j++)
        {
            for (int i = 0; i < 64; i++)
            {
                if (maskTexture != null)
                {
                    Color mc = maskTexture.GetPixel(i, j);

                    // Pixels with zero red in the mask are left untouched. Any other pixel mixes
                    // each channel by its own mask channel: new = tile * m + old * (1 - m).
                    // Example: m.r 0.25, tile red 1.0 and old red 0.2 give 0.25 + 0.15 = 0.4.
                    if (mc.r != 0.0f)
                    {
                        Color oc = _mapTexture.GetPixel(currentX, destY);
                        Color tc = tileTexture.GetPixel(sourceX, sourceY);

                        _mapTexture.SetPixel(currentX, destY, new Color(tc.r * mc.r + oc.r * (1.0f - mc.r),
                                                                        tc.g * mc.g + oc.g * (1.0f - mc.g),
                                                                        tc.b * mc.b + oc.b * (1.0f - mc.b), 1.0f));
                    }
                }
                else
                {
                    _mapTexture.SetPixel(currentX, destY, tileTexture.GetPixel(sourceX, sourceY));
                }

                sourceX++;
                sourceX = (sourceX >= tileTexture.width) ? 0 : sourceX;
                currentX++;
            }

            sourceY++;
            // Both x positions reset to the start of the row before the next row.
            sourceX = backupSourceX;
            destY++;
            currentX = backupDestX;
        }
    }

    /// <summary>
    /// Linear search by identifier. On a miss the tile is loaded and cached, and a failed load
    /// returns null without caching anything.
    /// </summary>
    private TileInfo LoadTile(string name)
    {
        TileInfo ti = null;

        foreach (TileInfo item in _tiles)
        {
            if (item.identifier == name)
            {
                ti = item;
                break;
            }
        }

        if (ti == null)
        {
            ti = new TileInfo();

            if (ti == null)
            {
                Debug.Log("Failed: ti = new TileInfo()");
                return null;
            }

            if (!ti.Load(name))
            {
                Debug.Log("Failed: ti.Load(" + name + ")");
                return null;
            }

            _tiles.Add(ti);
        }

        return ti;
    }

    /// <summary>
    /// Leaves kLength and -1 when nothing matches. The break leaves only the inner loop, so the
    /// scan continues over later groups. Identifiers built in Startup are all distinct, so at most
    /// one entry matches.
    /// </summary>
    private void FindMaskIndex(string identifier, out Mask mask, out int index)
    {
        mask = Mask.kLength;
        index = -1;

        for (int i = 0; i < _masks.Length; i++)
        {
            for (int j = 0; j < _masks[i].Length; j++)
            {
                if (_masks[i][j].identifier == identifier)
                {
                    mask = (Mask)i;
                    index = j;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Does its work only once. If it fails partway, _bInitialized stays false and a later call
    /// rebuilds _masks from scratch.
    /// </summary>
    public bool Startup()
    {
        if (!_bInitialized)
        {
            _masks = new MaskInfo[(int)Mask.kLength][];

            if (_masks == null)
            {
                Debug.Log("Failed: _masks = new MaskInfo[" + (int)Mask.kLength + "][]");
                return false;
            }

            for (int i = 0; i < _masks.Length; i++)
            {
                _masks[i] = new MaskInfo[MASK_COUNTS[i]];

                if (_masks[i] == null)
                {
                    Debug.Log("Failed: _masks[" + i + "] = new MaskInfo[" + MASK_COUNTS[i] + "]");
                    return false;
                }

                for (int j = 0; j < _masks[i].Length; j++)
                {
                    _masks[i][j] = new MaskInfo();

                    if (_masks[i][j] == null)
                    {
                        Debug.Log("Failed: _masks[" + i + "][" + j + "] = new MaskInfo()");
                        return false;
                    }

                    // Example identifier: the third LargeBoundary mask loads as
                    // "LargeBoundary/03".
                    if (!_masks[i][j].Load(MASK_NAMES[i] + "/0" + (j + 1)))
                    {
                        Debug.Log("Failed: _masks[i][j].Load(" + MASK_NAMES[i] + "/0" + (j + 1) + ")");
                        return false;
                    }
                }
            } // End of for (int i = 0; i < _masks.Length; i++)

            _tiles = new List<TileInfo>();

            if (_tiles == null)
            {
                Debug.Log("Failed: _tiles = new List<TileInfo>()");
                return false;
            }

            _bInitialized = true;
        } // if (!_bInitialized)

        return true;
    }

    /// <summary>
    /// Requires a successful Startup, since it uses _masks and _tiles. width and height count cells
    /// of 64 pixels each; for example, 10 by 8 cells gives a 640x512 RGB24 texture.
    /// </summary>
    public bool Load(StringReader reader, int width, int height)
    {
        if (_mapTexture != null)
        {
            // The previous texture is destroyed immediately, so any reference taken earlier from
            // MapTexture points to a destroyed object afterwards.
            Object.DestroyImmediate(_mapTexture);
        }

        //----------------------------------------------------------------------
        _mapTexture = new Texture2D(width * 64, height * 64, TextureFormat.RGB24, false);

        if (_mapTexture == null)
        {
            Debug.Log("Failed: _mapTexture = new Texture2D(" + width + ", " + height + ", TextureFormat.RGB24, false)");
            return false;
        }

        //----------------------------------------------------------------------
        TileInfo ti;

        // Cells are read row by row, so the input lines must follow the same y-outer, x-inner
        // order. Any early false return leaves the texture partly drawn and not applied, and tiles
        // stay cached until a later Load completes.
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (!AppHelper.DoesHaveMoreData(reader, "MapTexMaker::mainTileName"))
                {
                    return false;
                }

                // Only the file-name part of the line serves as the tile key.
                string identifier = AppHelper.GetFileName(reader.ReadLine());

                ti = LoadTile(identifier);

                if (ti == null)
                {
                    return false;
                }

                // The base tile overwrites the whole cell before any overlay is blended onto it.
                Draw(x, y, ti, Mask.kLength, 0, 0);

                if (!AppHelper.DoesHaveMoreData(reader, "MapTexMaker::count"))
                {
                    return false;
                }

                int count = int.Parse(reader.ReadLine());

                for (int i = 0; i < count; i++)
                {
                    if (!AppHelper.DoesHaveMoreData(reader, "MapTexMaker::subTileName"))
                    {
                        return false;
                    }

                    string subIdentifier = AppHelper.GetFileName(reader.ReadLine());

                    if (!AppHelper.DoesHaveMoreData(reader, "MapTexMaker::maskPath"))
                    {
                        return false;
                    }

                    // This must yield the same form as the names passed to MaskInfo.Load in
                    // Startup, or FindMaskIndex finds no match.
                    string maskIdentifier = AppHelper.ConvertMaskPathToIdentifier(reader.ReadLine());

                    if (!AppHelper.DoesHaveMoreData(reader, "MapTexMaker::dir"))
                    {
                        return false;
                    }

                    int dir = int.Parse(reader.ReadLine());

                    // dir selects one of the four orientations held in MaskInfo.masks.
                    if ((dir < 0) || (dir >= (int)Dir.kLength))
                    {
                        Debug.Log("Out of range: dir " + dir);
                        return false;
                    }

                    Mask mask;
                    int index;

                    FindMaskIndex(maskIdentifier, out mask, out index);

                    // An unknown mask only skips this overlay. Its three lines have already been
                    // read, so parsing stays in step.
                    if (mask == Mask.kLength)
                    {
                        Debug.Log("Could not find mask: " + maskIdentifier);
                        continue;
                    }

                    ti = LoadTile(subIdentifier);

                    if (ti == null)
                    {
                        return false;
                    }

                    Draw(x, y, ti, mask, index, dir);
                } // for (int i = 0; i < count; i++)
            } // for (int x = 0; x < width; x++)
        } // for (int y = 0; y < height; y++)

        //----------------------------------------------------------------------
        _mapTexture.Apply();

        //----------------------------------------------------------------------
        foreach (TileInfo item in _tiles)
        {
            // Tile textures are dropped once the whole map is drawn, so the cache lives only
            // within one Load.
            item.OnDestroy();
        }

        _tiles.Clear();

        return true;
    }
}
