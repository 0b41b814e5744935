/*
 * Reads an 8-bit RGB Photoshop document from a file or stream and builds a tree of layers and
 * groups. It can turn that tree into textures, PNG files, a packed atlas or a hierarchy of Sprite
 * objects in a Unity scene. Loading reads the header, then the layer records, then the pixel data
 * of each channel, then SortLayers, which nests layers into groups and attaches marker layers
 * named by the ImportSettings patterns. Each export walks Layers recursively and names each
 * texture by the layer's FullName; ExportToScene later uses that name to look the texture up in
 * the atlas. Layer geometry stays in top-down canvas coordinates and is flipped to Unity's
 * bottom-up axis only when pixels or positions are produced.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System;

namespace PSDImport
{
	public class PSDFile
	{
		/// <summary>
		/// The only bits-per-channel value LoadHeader accepts; any other depth makes the load fail.
		/// </summary>
		public const int BitDepth = 8;

		protected int _width;
		protected int _height;

		/// <summary>
		/// After SortLayers this holds only the top-level entries of the nested tree. Before that
		/// it holds every record flat in file order, and SortLayers moves that flat list to
		/// UnsortedLayers.
		/// </summary>
		public List<Layer> Layers;
		public List<Layer> UnsortedLayers;
		/// <summary>
		/// The patterns must be compiled by Init before any layer flag is read; both static loaders
		/// do this before Load.
		/// </summary>
		public ImportSettings Settings = new ImportSettings();

		public string FileName;
		public string Name;
		/// <summary>
		/// Read from the header and required to be at least 3.
		/// </summary>
		public int ChannelCount;

		/// <summary>
		/// Instances come only from LoadFromFile or LoadFromStream, which return null when any
		/// loading step fails.
		/// </summary>
		protected PSDFile()
		{
			Layers = new List<Layer>();
		}

		public int Width { get { return _width; } }
		public int Height { get { return _height; } }

		/// <summary>
		/// Each layer writes its own PNG and recurses into its sublayers, so group names become
		/// subfolders: layer "btn" in group "menu" lands at path/menu/btn.png.
		/// </summary>
		public void SaveAllLayers(string path)
		{
			foreach (Layer l in Layers)
			{
				l.ExportToPNG(path, true);
			}
		}

		public List<Texture2D> ExportAllLayersToTexture()
		{
			List<Texture2D> textures = new List<Texture2D>();
			foreach (Layer l in Layers)
			{
				l.ExportToTextureList(textures, true);
			}
			return textures;
		}

		/// <summary>
		/// Collects the cropped pixels of every layer, sublayers included, as packed textures named
		/// by FullName, and passes them with the size limits and padding to
		/// TextureAtlas.PackTextures. Layers that export no pixels add nothing.
		/// </summary>
		public TextureAtlas ExportToAtlas(int maxSize, int maxSheets = 0, int padding = 1)
		{
			List<PackedTexture> textures = new List<PackedTexture>();
			foreach (Layer l in Layers)
			{
				l.ExportToPackedTextureList(textures, true);
			}
			return TextureAtlas.PackTextures(this.Name, textures, maxSize, maxSheets, padding);
		}

		/// <summary>
		/// Rebuilds the objects under root against a new atlas and reuses the Sprite components
		/// found below root. Each Layer.ExportToScene removes the sprites it reuses from existing,
		/// so whatever is left after the loop was matched by no layer.
		/// </summary>
		public void UpdateScene(GameObject root, TextureAtlas atlas)
		{
			var existing = Utils.SearchAllObjects<Sprite>(root.transform);
			foreach (Layer l in Layers)
			{
				l.UpdateScene(root, root, atlas, existing);
			}
			// Only leftovers not marked IgnoreOnUpdate that still have a texture are reported.
			// This happens when their texture has no sheet, or when its sheet belongs to this same
			// atlas.
			foreach (Sprite spr in existing)
			{
				if (spr == null)
				{
					Debug.LogError("null sprite!");
					continue;
				}
				// Ignore warning for custom added Sprite components used as child objects
				if (!spr.IgnoreOnUpdate)
					if (spr.spriteTexture != null)
						if (spr.spriteTexture.Sheet == null)
						{
							Debug.LogWarning("Sprite " + spr.name + " has sprite texture with null sprite sheet. Mark custom sprites with IgnoreOnUpdate!", spr);
						}
						else if (spr.spriteTexture.Sheet.Atlas == atlas)
						{
							Debug.LogWarning("Sprite " + spr.name + " wasn't found / updated in the new psd. Mark custom sprites with IgnoreOnUpdate!", spr);
						}


			}
		}

		/// <summary>
		/// Builds a fresh hierarchy: a root object carrying a ScreenMaster that references the
		/// atlas, with each top-level layer recursively creating its objects under it.
		/// </summary>
		public GameObject Create2DScene(TextureAtlas textures)
		{
			GameObject rootObject = new GameObject(this.Name);
			var master = rootObject.AddComponent<ScreenMaster>();
			master.SourceAtlas = textures;
			foreach (Layer l in Layers)
			{
				l.ExportToScene(rootObject, textures);
			}

			return rootObject;
		}


		public static PSDFile LoadFromFile(string fileName)
		{
			// Init must run before Load, because SortLayers queries layer flags that depend on the
			// compiled patterns.
			PSDFile file = new PSDFile();
			file.Settings.Init();
			file.FileName = fileName;
			file.Name = Path.GetFileNameWithoutExtension(fileName);
			if (file.Load(fileName))
				return file;
			return null;
		}

		public static PSDFile LoadFromStream(Stream stream)
		{
			PSDFile file = new PSDFile();
			file.Settings.Init();
			if (file.Load(stream))
				return file;
			return null;
		}

		/// <summary>
		/// An open failure is logged and returns false. Once the stream is open, the finally block
		/// closes it even if parsing throws.
		/// </summary>
		protected bool Load(string fileName)
		{
			FileStream input = null;
			try
			{
				input = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			}
			catch (Exception e)
			{
				Debug.LogError("File " + fileName + " opening failed: " + e.Message);
				return false;
			}

			try
			{
				return Load(input);
			}
			finally
			{
				input.Close();
			}
		}

		/// <summary>
		/// Order matters. LoadHeader leaves the reader at the start of the layer section, and
		/// SortLayers needs every record with its name and group flags already parsed.
		/// </summary>
		protected bool Load(Stream stream)
		{
			PSDStreamReader reader = new PSDStreamReader(stream);

			if (!LoadHeader(reader))
				return false; // file is corrupted

			if (!LoadLayers(reader))
				return false;

			SortLayers();

			return true;
		}

		/// <summary>
		/// Fields are read in file order, and height comes before width. The first unsupported
		/// value logs an error and returns false, leaving the fields read so far filled in.
		/// </summary>
		protected bool LoadHeader(PSDStreamReader reader)
		{
			string signature = reader.ReadString(4);
			if (signature != "8BPS")
			{
				Debug.LogError("Wrong signature!");
				return false;
			}
			Int16 version = reader.ReadInt16();
			if (version != 1)
			{
				Debug.LogError("Unknown version " + version);
				return false;
			}

			// skip next 6 bytes
			reader.Advance(6);

			ChannelCount = reader.ReadInt16();
			if (ChannelCount < 3)
			{
				Debug.LogError("Unsupported number of channels in the file (" + ChannelCount + ")!");
				return false;
			}

			_height = reader.ReadInt32();
			_width = reader.ReadInt32();

			Int16 bitsPerChannel = reader.ReadInt16();
			if (bitsPerChannel != BitDepth) // Our implementation does not support 16 bits per channel
			{
				Debug.LogError("Unsupported bit depth of " + bitsPerChannel);
				return false;
			}

			Int16 colorMode = reader.ReadInt16();
			if (colorMode != 3) // RGB only!
			{
				Debug.LogError("Unsupported colorMode " + colorMode);
				return false;
			}

			// Color mode (indexed) data
			UInt32 numColors = reader.ReadUInt32();
			if (numColors > 0)
			{
				Debug.Log("Warning, file seems to contain palette, but indexed mode is NOT supported");
				reader.ReadBytes((int)numColors);
			}

			// Resources
			UInt32 numResources = reader.ReadUInt32();
			if (numResources > 0)
			{
				reader.Advance((int)numResources);
			}

			return true;
		}

		/// <summary>
		/// Walks the flat records from the last to the first. A group layer is added and then
		/// becomes currentGroup, so the records that follow go into its Layers until a group-end
		/// marker returns to its parent. Pivot and bounds marker layers are never added to the
		/// tree; each is held and applied to the next regular layer reached. Z counts up in visit
		/// order across all depths, so the first layer kept gets 0.
		/// </summary>
		protected void SortLayers()
		{
			// Sorting layers & groups
			UnsortedLayers = Layers;
			Layers = new List<Layer>(UnsortedLayers.Count);

			Layer currentGroup = null;
			int newZ = 0;
			Layer pivotLayer = null;
			Layer boundsLayer = null;
			for (int i = UnsortedLayers.Count - 1; i >= 0; i--)
			{
				Layer curLayer = UnsortedLayers[i];
				if (curLayer.IsGroupEnd)
				{
					if (currentGroup != null)
					{
						// remove ignored after adding to ensure all children are in correct positions
						if (currentGroup.IsIgnored)
						{
							// Removing the group drops its whole subtree, since its children were
							// added to its Layers. The Z values they took stay consumed.
							if (currentGroup.Parent != null)
							{
								currentGroup.Parent.Layers.Remove(currentGroup);
							}
							else
							{
								Layers.Remove(currentGroup);
							}

						}
						currentGroup = currentGroup.Parent;
					}
					else
					{
						// An unmatched end marker is only logged; the walk continues at the
						// current depth.
						Debug.LogError("Folder end before folder start in " + curLayer.Name);
					}
				}
				else
				{
					// import all layers, except ignored.
					// if a group is ignored, children will be skipped afterwards.
					if (!curLayer.IsGroup && curLayer.IsIgnored)
					{
						continue;
					}
					if (curLayer.IsPivot)
					{
						pivotLayer = curLayer;
					}
					else if (curLayer.IsBounds)
					{
						// A zero-size bounds rect would become the CroppedRect of the next layer.
						// Such a marker is rejected, and the next layer keeps its own rect.
						if (curLayer.Rect.Width == 0 || curLayer.Rect.Height == 0)
						{
							Debug.LogError("Bounds layer " + curLayer.Name + " has zero width or height, this is illegal, ignoring");
						}
						else
						{
							boundsLayer = curLayer;
						}
					}
					else
					{
						if (boundsLayer != null)
						{
							curLayer.BoundsLayer = boundsLayer;
							boundsLayer = null; // like the pivot: for the next layer (a group's children inherit it)
						}

						curLayer.Parent = currentGroup; // before the pivot: CroppedRect reads Parent.BoundsLayer
						if (pivotLayer != null)
						{
							// The pivot is the centre of the marker's rect with Y flipped to
							// bottom-up. For a canvas height of 100 and a marker at X=10, Y=20,
							// W=4, H=6, the pivot is (12, 100-20-3=77).
							Vector2 pivot = new Vector2(pivotLayer.Rect.X + 0.5f * pivotLayer.Rect.Width, (Height - pivotLayer.Rect.Y - 0.5f * pivotLayer.Rect.Height));
							curLayer.SetPivotFromGlobal(pivot);
							pivotLayer = null;
						}

						// Both branches number the layer the same way; only the list it joins
						// differs.
						if (currentGroup == null)
						{
							curLayer.Z = newZ;
							newZ++;
							Layers.Add(curLayer);
						}
						else
						{
							curLayer.Z = newZ;
							newZ++;
							currentGroup.Layers.Add(curLayer);
						}

						// A group becomes the target for the following records until its end
						// marker is reached.
						if (curLayer.IsGroup)
						{
							currentGroup = curLayer;
						}
					}
				}
			}
		}

		/// <summary>
		/// The section starts with a total length and then a layer-info length, and both must be
		/// non-zero. All layer records are read first, then the channel pixel data for each layer
		/// in the same order. The reader then jumps to the end of the section by its total length.
		/// </summary>
		protected bool LoadLayers(PSDStreamReader reader)
		{
			UInt32 layersLength = reader.ReadUInt32();
			if (layersLength <= 0)
			{
				Debug.LogError("Layer length is zero?");
				return false;
			}

			// Position just after the length field; the final seek adds layersLength to it to skip
			// whatever of the section was not parsed.
			long layersPos = reader.Position;

			UInt32 layerInfoLength = reader.ReadUInt32();
			if (layerInfoLength <= 0)
			{
				Debug.LogError("Layer data length is zero!");
				return false;
			}

			Int16 layersCount = reader.ReadInt16();
			if (layersCount < 0) // first Alpha channel contains transparency data
				layersCount = (Int16)System.Math.Abs(layersCount);

			// A count that was negative has already been made positive, so only a true zero is
			// rejected here.
			if (layersCount == 0)
			{
				Debug.LogError("Zero layers in the file!");
				return false;
			}

			// Read layer records
			for (int i = 0; i < layersCount; ++i)
			{
				// A record that fails to parse aborts the whole load, because the records that
				// follow could not be located.
				Layer layer = Layer.ReadFromFile(reader, this);
				if (layer != null)
				{
					Layers.Add(layer);
				}
				else
				{
					Debug.LogError("Layer loading failure");
					return false;
				}
			}

			// Read layers data
			foreach (Layer layer in Layers)
			{
				Channel maskChannel = null;
				foreach (Channel ch in layer.Channels)
				{
					Rectangle rect;
					// Channel -2 holds the layer mask, so its data is sized by the mask rect
					// rather than the layer rect; its bytes are then handed to MaskData.
					if (ch.ID == -2)
					{
						rect = layer.MaskData.Rect;
						maskChannel = ch;
					}
					else
					{
						rect = layer.Rect;
					}
					ch.LoadData(reader, rect);
				}

				if (maskChannel != null)
				{
					layer.MaskData.ImageData = maskChannel.ImageData;
				}
			}
			// The reader is moved to the end of the section however much was consumed, so data
			// left in it is skipped.
			reader.Position = layersPos + layersLength;


			return true;
		}


		/// <summary>
		/// Values of the 16-bit field that opens each channel's pixel data.
		/// </summary>
		public enum PSDImageCompression
		{
			Raw = 0,
			Rle = 1,
			Zip = 2,
			ZipPrediction = 3
		}

		/// <summary>
		/// Each pattern is matched case-insensitively and anchored to the end of the layer name by
		/// $. A name can match more than one pattern: a name ending in "clickable_area" also ends
		/// in "_area", so that layer is both IsArea and IsClickableArea.
		/// </summary>
		public class ImportSettings
		{
			// ignored layers: actually skipped upon load
			public string ignoreString = "_ignore$";
			// area layers: skipped, but area used to resize object
			public string areaString = "_area$";
			// clickablearea layers: works same as _area, but also makes it clickable
			public string clickareaString = "clickable_area$";
			// text layers: skipped, but area used to resize object
			public string textAreaString = "_textarea$";
			// pivot layers: layers, which position controls the pivot of parent layer
			public string pivotString = "_pivot$";
			// layers which render without colors, used with effects like copy, shadow or overlay
			public string maskString = "_mask$";
			// layers which bounds will be used as object size
			public string boundsString = "_bounds$";

			private Regex RE_ignore;
			private Regex RE_area;
			private Regex RE_text;
			private Regex RE_pivot;
			private Regex RE_clickablearea;
			private Regex RE_mask;
			private Regex RE_bounds;

			/// <summary>
			/// Compiles the pattern strings. Editing a pattern string afterwards has no effect
			/// until Init is called again.
			/// </summary>
			public void Init()
			{
				RE_ignore = new Regex(ignoreString, RegexOptions.IgnoreCase);
				RE_area = new Regex(areaString, RegexOptions.IgnoreCase);
				RE_clickablearea = new Regex(clickareaString, RegexOptions.IgnoreCase);
				RE_text = new Regex(textAreaString, RegexOptions.IgnoreCase);
				RE_pivot = new Regex(pivotString, RegexOptions.IgnoreCase);
				RE_mask = new Regex(maskString, RegexOptions.IgnoreCase);
				RE_bounds = new Regex(boundsString, RegexOptions.IgnoreCase);
			}

			public bool IsIgnored(string layerName)
			{
				return RE_ignore.IsMatch(layerName);
			}

			public bool IsClickableArea(string layerName)
			{
				return RE_clickablearea.IsMatch(layerName);
			}

			public bool IsArea(string layerName)
			{
				return RE_area.IsMatch(layerName);
			}

			public bool IsText(string layerName)
			{
				return RE_text.IsMatch(layerName);
			}

			public bool IsPivot(string layerName)
			{
				return RE_pivot.IsMatch(layerName);
			}

			public bool IsMasked(string layerName)
			{
				return RE_mask.IsMatch(layerName);
			}

			public bool IsBounds(string layerName)
			{
				return RE_bounds.IsMatch(layerName);
			}
		}

		// Represents light-weight rect structure
		public struct Rectangle
		{
			/// <summary>
			/// X and Y give the top-left corner in canvas pixels, with Y growing downward. Width
			/// and Height are zero for empty layers.
			/// </summary>
			public int X, Y, Width, Height;
		}

		/// <summary>
		/// One layer record holding geometry, channels and a mask read from the file, plus the tree
		/// links Parent, Layers and Z set by SortLayers. The Is* flags are recomputed from Name on
		/// every read, so they follow the final Name after a Unicode name record replaces it.
		/// </summary>
		public class Layer
		{
			protected string _fullname;
			public List<Channel> Channels;
			public Mask MaskData;
			public List<Layer> Layers = new List<Layer>();
			public Rectangle Rect;
			/// <summary>
			/// Set by SortLayers from a bounds marker visited just before this layer.
			/// </summary>
			public Layer BoundsLayer;
			public bool Visible;
			public byte Opacity;
			public string BlendMode;
			public bool Clipping;
			public string Name;
			public bool IsGroup;
			public bool IsGroupEnd;
			public byte Flags;
			public int Z;
			public Layer Parent;
			public PSDFile MainFile;

			/// <summary>
			/// Offset from the cropped rect's top-left corner to the pivot point, in bottom-up
			/// units. It stays at zero unless a pivot marker came just before this layer.
			/// </summary>
			public Vector2 Pivot = new Vector2();

			public List<GameObject> CreatedObjects;

			protected Layer()
			{

			}

			/// <summary>
			/// Only the direct parent's BoundsLayer is consulted, not one further up the tree.
			/// </summary>
			public Rectangle CroppedRect
			{
				get
				{
					// BoundsLayer overrides Parent.BoundsLayer
					if (BoundsLayer != null)
						return BoundsLayer.Rect;

					// Root objects
					if (Parent == null)
						return Rect;

					// inherit from parent if exists
					if (Parent.BoundsLayer != null)
						return Parent.BoundsLayer.Rect;

					// or from self
					return Rect;
				}
			}

			/// <summary>
			/// Worked example: with canvas height 100, a global pivot of (12, 77) and a cropped
			/// rect at X=5, Y=10, Pivot becomes (5-12, 100-10-77) = (-7, 13). ExportToScene's
			/// position then adds it back: (5+7, 90-13) = (12, 77).
			/// </summary>
			public void SetPivotFromGlobal(Vector2 globalCoords)
			{
				Pivot.x = CroppedRect.X - globalCoords.x;
				Pivot.y = MainFile.Height - CroppedRect.Y - globalCoords.y;
			}

			public override string ToString()
			{
				return "Layer " + Name;
			}

			/// <summary>
			/// The root prefix is the file name plus "//", so file "ui", group "menu", layer "btn"
			/// gives "ui//menu/btn". The result is cached on first read, so Parent must be final
			/// before then.
			/// </summary>
			public string FullName
			{
				get
				{
					if (_fullname != null) return _fullname;
					string pfn = Parent != null ? Parent.FullName + "/" : MainFile.Name + "//";
					_fullname = pfn + Name;
					return _fullname;
				}
			}

			/// <summary>
			/// A layer with no pixels adds no texture, but its sublayers are still visited.
			/// </summary>
			public void ExportToTextureList(List<Texture2D> list, bool includesublayers)
			{
				Texture2D tex = ExportToTexture();
				if (tex != null)
				{
					list.Add(tex);
				}
				if (includesublayers)
				{
					foreach (Layer l in Layers)
					{
						l.ExportToTextureList(list, true);
					}
				}
			}

			/// <summary>
			/// The texture is sized by CroppedRect because GetTextureData already crops or pads its
			/// pixels to that rect.
			/// </summary>
			public void ExportToPackedTextureList(List<PackedTexture> list, bool includesublayers)
			{
				Color[] data = GetTextureData();
				if (data != null)
				{
					PackedTexture tex = PackedTexture.Create(CroppedRect.Width, CroppedRect.Height, data);
					// texturepacker uses file name
					tex.name = FullName;
					list.Add(tex);
				}
				if (includesublayers)
				{
					foreach (Layer l in Layers)
					{
						l.ExportToPackedTextureList(list, true);
					}
				}
			}

			public void UpdateScene(GameObject root, GameObject parent, TextureAtlas atlas, List<Sprite> existing)
			{
				// Passing existing lets ExportToScene reuse and consume matching sprites instead
				// of creating new ones.
				ExportToScene(parent, atlas, existing);
			}

			protected Sprite FindByTex(List<Sprite> sprites, PackedTexture tex)
			{
				foreach (var sprt in sprites)
				{
					if (sprt.spriteTexture == tex && !sprt.IgnoreOnUpdate)
					{
						return sprt;
					}
				}
				return null;
			}

			protected List<Sprite> FindAllByTex(List<Sprite> sprites, PackedTexture tex)
			{
				return sprites.Where(sp => sp.spriteTexture == tex && !sp.IgnoreOnUpdate).ToList();
			}

			protected Sprite FindBySourceLayer(List<Sprite> sprites, string layer)
			{
				foreach (var sprt in sprites)
				{
					if (sprt.PSDSourceLayer == layer && !sprt.IgnoreOnUpdate)
					{
						return sprt;
					}
				}
				return null;
			}

			protected List<Sprite> FindAllBySourceLayer(List<Sprite> sprites, string layer)
			{
				return sprites.Where(spr => spr.PSDSourceLayer == layer && !spr.IgnoreOnUpdate).ToList();
			}

			/// <summary>
			/// Creates or updates the object for this layer and then recurses into sublayers under
			/// it. It returns whether this layer or any sublayer produced an object; when nothing
			/// did, the object is destroyed. Pixel, area and text layers get a Sprite; other layers
			/// get a plain container object.
			/// </summary>
			public bool ExportToScene(GameObject parent, TextureAtlas atlas, List<Sprite> existing = null)
			{
				bool hasExportedObjects = false;
				bool shouldadd = true;
				var currentParent = parent.transform;
				GameObject currentObject = null;
				if (ExportsPixels() || IsArea || IsText)
				{
					var texture = atlas.FindByName(FullName);
					if (texture != null || IsArea || IsText)
					{
						List<Sprite> found = null;

						// Matching runs by atlas texture first and by source-layer path second.
						// The second way rebinds the found sprites to the new texture, which is
						// null for area and text layers missing from the atlas.
						if (existing != null)
						{
							if (texture != null)
								found = FindAllByTex(existing, texture);
						}
						if (found == null || found.Count == 0)
						{
							if (existing != null)
							{
								found = FindAllBySourceLayer(existing, FullName);
								foreach (var c in found)
								{
									c.spriteTexture = texture;
								}
							}
						}

						// Y is flipped to bottom-up and the pivot offset is subtracted, so the
						// transform sits on the pivot point. Z comes from the sort order.
						var position = new Vector3(CroppedRect.X - Pivot.x, MainFile.Height - CroppedRect.Y - Pivot.y, Z);
						if (found != null && found.Count > 0)
						{
							// Every match is updated. currentObject ends as the last matched
							// sprite's object, and sublayers are placed under it.
							foreach (Sprite c in found)
							{
								if (!c.KeepPivotPosition)
								{
									if (!c.MeshAnimation)
									{
										c.transform.position = position;
										c.Pivot = Pivot;
									}
								}
								c.PSDSourceLayer = FullName;
								if (!c.KeepSize)
								{
									c.Width = CroppedRect.Width;
									c.Height = CroppedRect.Height;
									c.ResetVertices(false);
									c.UpdateTexture(false);
								}
								if (IsClickableArea)
								{
									c.IsClickable = true;
								}
								currentObject = c.gameObject;
								// Removing the sprite marks it as handled, so PSDFile.UpdateScene
								// does not warn about it. Clearing shouldadd keeps a reused sprite
								// under its current parent.
								existing.Remove(c);
								shouldadd = false;
							}
						}
						else
						{
							// For an area or text layer with no atlas entry, texture is null here.
							Sprite spr = Sprite.CreateFromPackedTexture(texture, position, CroppedRect.Width, CroppedRect.Height);
							spr.name = Name;
							spr.PSDSourceLayer = FullName;
							spr.Pivot = Pivot;
							spr.Awake();
							spr.IsClickable = IsClickableArea;
							currentObject = spr.gameObject;
						}

						hasExportedObjects = true;
					}
					else
					{
						Debug.LogWarning("Can't find " + FullName + " in texture atlas!");
					}
				}

				bool isnew = false;
				// Layers without a sprite get a container: a child with the same Name under the
				// parent is reused, otherwise a new object is created.
				if (currentObject == null)
				{
					Transform pt = currentParent.Find(Name);
					if (pt != null)
					{
						currentObject = pt.gameObject;
					}
					else
					{
						currentObject = new GameObject(Name);
						isnew = true;
					}
				}
				if (shouldadd)
				{
					currentObject.transform.parent = currentParent;
				}
				foreach (Layer subLayer in Layers)
				{
					if (subLayer.ExportToScene(currentObject, atlas, existing))
					{
						hasExportedObjects = true;
					}
				}
				// A freshly created container that received no children is discarded.
				if (isnew && currentObject.transform.childCount == 0)
				{
					hasExportedObjects = false;
				}
				if (!hasExportedObjects)
				{
					// In edit mode outside play mode Unity does not allow Destroy, so
					// DestroyImmediate is used there.
					if (Application.isEditor && !Application.isPlaying)
					{
						GameObject.DestroyImmediate(currentObject);
					}
					else
					{
						GameObject.Destroy(currentObject);
					}
				}
				return hasExportedObjects;
			}

			/// <summary>
			/// The directory is created first. Sublayers write into a folder named after this
			/// layer, even when this layer itself writes no PNG.
			/// </summary>
			public void ExportToPNG(string path, bool includesublayers)
			{
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				Texture2D tex = ExportToTexture();
				if (tex != null)
				{
					var bytes = tex.EncodeToPNG();
					string file = path + "/" + Name + ".png";
					File.WriteAllBytes(file, bytes);
				}
				if (Layers.Count > 0 && includesublayers)
				{
					string newpath = path + "/" + Name + "/";
					foreach (Layer subLayer in Layers)
					{
						subLayer.ExportToPNG(newpath, true);
					}
				}
			}

			/// <summary>
			/// Zero-size layers and every marker type (ignored, area, text, pivot, bounds) have no
			/// pixels to export.
			/// </summary>
			public bool ExportsPixels()
			{
				if (Rect.Width == 0 || Rect.Height == 0)
					return false;
				if (IsIgnored || IsArea || IsText || IsPivot || IsBounds)
					return false;
				return true;
			}

			public bool IsIgnored
			{
				get { return MainFile.Settings.IsIgnored(Name); }
			}

			public bool IsClickableArea
			{
				get { return MainFile.Settings.IsClickableArea(Name); }
			}

			public bool IsArea
			{
				get { return MainFile.Settings.IsArea(Name); }
			}

			public bool IsText
			{
				get { return MainFile.Settings.IsText(Name); }
			}

			public bool IsPivot
			{
				get { return MainFile.Settings.IsPivot(Name); }
			}

			public bool IsBounds
			{
				get { return MainFile.Settings.IsBounds(Name); }
			}

			/// <summary>
			/// Builds an ARGB32 texture without mipmaps, sized to CroppedRect and filled with the
			/// masked pixels.
			/// </summary>
			public Texture2D ExportToTexture()
			{
				if (!ExportsPixels())
				{
					return null;
				}

				Texture2D tex = new Texture2D(CroppedRect.Width, CroppedRect.Height, TextureFormat.ARGB32, false);
				Color[] colors = GetTextureData(true);
				tex.SetPixels(colors, 0);
				tex.Apply();
				tex.name = FullName;
				return tex;
			}

			/// <summary>
			/// Returns the layer's pixels in bottom-up row order, cropped or padded to CroppedRect,
			/// or null when there are none.
			/// </summary>
			public Color[] GetTextureData(bool withMask = true)
			{
				if (!ExportsPixels())
				{
					return null;
				}
				// Layer opacity scales every pixel's alpha: 255 keeps it, 0 makes the layer fully
				// transparent.
				float opacity = (float)Opacity / 255.0f;
				int totalSize = Rect.Width * Rect.Height;
				if (totalSize == 0)
					return null;

				Color[] colors = new Color[totalSize];
				// The channel IDs are 0, 1 and 2 for colour and -1 for alpha; any that are missing
				// stay null.
				Channel[] allChannels = new Channel[] { FindChannel(0), FindChannel(1), FindChannel(2), FindChannel(-1) }; // R, G, B, A
				int sourceOffset = 0;
				// Rows are written from the end of the array backward to flip top-down source rows
				// into bottom-up order. For Width 3 and Height 2, source row 0 goes to offset 3
				// and row 1 to offset 0.
				int targetOffset = totalSize;
				for (int y = 0; y < Rect.Height; ++y)
				{
					targetOffset -= Rect.Width;
					WriteTextureRow(colors, targetOffset, sourceOffset, Rect.Width, allChannels, opacity);
					sourceOffset += Rect.Width;
				}
				if (withMask)
					ApplyMask(colors);

				// When the cropped rect equals the layer rect, the array is already final.
				if (Rect.X == CroppedRect.X && Rect.Y == CroppedRect.Y && Rect.Width == CroppedRect.Width && Rect.Height == CroppedRect.Height)
					return colors;

				Color[] newcolors = new Color[CroppedRect.Width * CroppedRect.Height];

				for (int y = 0; y < CroppedRect.Height; ++y)
				{
					for (int x = 0; x < CroppedRect.Width; ++x)
					{
						// Destination rows are flipped the same way, while srcx and srcy stay
						// top-down in layer space. For a cropped rect starting 2 pixels left of
						// the layer, x=0 gives srcx=-2, which becomes transparent.
						int dstoffset = (newcolors.Length - (y + 1) * CroppedRect.Width) + x;

						int srcx = x + CroppedRect.X - Rect.X;
						int srcy = y + CroppedRect.Y - Rect.Y;
						if (srcx < 0 || srcx >= Rect.Width || srcy < 0 || srcy >= Rect.Height)
						{
							newcolors[dstoffset] = new Color(0, 0, 0, 0);
						}
						else
						{
							int srcoffset = (colors.Length - (srcy + 1) * Rect.Width) + srcx;
							newcolors[dstoffset] = colors[srcoffset];
						}

					}
				}

				return newcolors;
			}

			protected void WriteTextureRow(Color[] target, int targetOffset, int sourceOffset, int count, Channel[] chanData, float opacity)
			{
				// Since in PSD layer rows are stored sequentially for each channel, we need to go
				// row by row and write data into target color array, where it's stored by pixels
				// with individual color components per pixel

				const float normalizer = 1f / 255f;

				for (int x = 0; x < count; ++x)
				{
					// A missing colour channel yields 0. A missing alpha channel yields the layer
					// opacity alone; an alpha byte of 128 at full opacity gives about 0.502.
					float r = chanData[0] != null ? normalizer * chanData[0].ImageData[sourceOffset + x] : 0;
					float g = chanData[1] != null ? normalizer * chanData[1].ImageData[sourceOffset + x] : 0;
					float b = chanData[2] != null ? normalizer * chanData[2].ImageData[sourceOffset + x] : 0;
					float a = chanData[3] != null ? opacity * normalizer * chanData[3].ImageData[sourceOffset + x] : (opacity * 1);

					target[targetOffset + x] = new Color(r, g, b, a); // immitating Color32
				}
			}

			protected void ApplyMask(Color[] colors)
			{
				// The mask only changes pixels when channel -2 supplied data. This runs on the
				// uncropped array, so indices use Rect.
				if (MaskData.ImageData == null || MaskData.ImageData.Length == 0)
				{
					return;
				}
				for (int y = 0; y < Rect.Height; ++y)
				{
					for (int x = 0; x < Rect.Width; ++x)
					{
						int offset = (colors.Length - (y + 1) * Rect.Width) + x;
						colors[offset].a *= GetMaskValue(x, y);
					}
				}
			}

			/// <summary>
			/// mx is the row and my the column inside the mask. With Flags bit 0 clear, the layer's
			/// canvas position is added, which turns layer-local coordinates into mask-local ones.
			/// Example: Rect.Y=10, mask Y=12, y=5 gives mx=3. Points outside the mask return 1,
			/// leaving alpha unchanged.
			/// </summary>
			protected float GetMaskValue(int x, int y)
			{
				int mx = y - MaskData.Rect.Y;
				int my = x - MaskData.Rect.X;

				if ((MaskData.Flags & 1) == 0)
				{
					mx += Rect.Y;
					my += Rect.X;
				}

				if (mx < 0 || mx >= MaskData.Rect.Height)
				{
					return 1.0f;
				}
				if (my < 0 || my >= MaskData.Rect.Width)
				{
					return 1.0f;
				}

				int offset = mx * MaskData.Rect.Width + my;
				return (float)MaskData.ImageData[offset] / 255.0f;
			}

			/// <summary>
			/// Returns the first channel with the given ID, or null.
			/// </summary>
			protected Channel FindChannel(int id)
			{
				foreach (Channel c in Channels)
				{
					if (c.ID == id)
						return c;
				}
				return null;
			}

			public static Layer ReadFromFile(PSDStreamReader reader, PSDFile mainFile)
			{
				// MainFile is assigned only after Read succeeds; nothing in Read depends on it.
				Layer layer = new Layer();
				if (layer.Read(reader))
				{
					layer.MainFile = mainFile;
					return layer;
				}
				else
				{
					return null;
				}
			}

			protected bool Read(PSDStreamReader reader)
			{
				bool uplog = false;

				//
				// layer content
				//

				// Layer size, as layer can be potentially outside of the canvas
				this.Rect.Y = reader.ReadInt32();
				this.Rect.X = reader.ReadInt32();
				// The rect is stored as top, left, bottom and right edges; for example, top 10 and
				// bottom 30 give Height 20.
				this.Rect.Height = reader.ReadInt32() - Rect.Y;
				this.Rect.Width = reader.ReadInt32() - Rect.X;

				// Channels
				Int16 channelCount = reader.ReadInt16();
				// Only the channel headers are read here; LoadLayers reads their pixel data after
				// all records.
				Channels = new List<Channel>(channelCount);
				for (int i = 0; i < channelCount; ++i)
				{
					Channels.Add(Channel.Load(reader));
				}

				// Blending mode signature
				string signature = reader.ReadString(4);
				if (signature != "8BIM")
				{
					return false;
				}
				// Blending mode
				BlendMode = reader.ReadString(4);
				// Non-normal blend modes are logged but the layer is still loaded; the layer name
				// is logged once it is known.
				if (BlendMode != "norm")
				{
					Debug.LogError("WARNING - unsupported blend mode " + BlendMode + " found in file");
					uplog = true;
				}

				this.Opacity = reader.ReadByte(); // 0 = transparent ... 255 = opaque
				this.Clipping = reader.ReadBoolean(); // when true, the current layer is clipped to the layer beneath it
				this.Flags = reader.ReadByte();
				reader.ReadByte(); // padding


				// extra data
				UInt32 extraDataLength = reader.ReadUInt32();
				// Start of the extra data block. The mask, blending ranges, name and additional
				// info must all end at extraDataPos plus its length.
				long extraDataPos = reader.Position;

				// Layer mask data
				MaskData = Mask.LoadMask(reader);
				if (MaskData == null)
				{
					return false;
				}

				// Layer blending ranges
				var blendingRangesDataLength = reader.ReadInt32();
				if (blendingRangesDataLength > 0)
				{
					reader.Advance(blendingRangesDataLength);
				}

				// Layer name: Pascal string, padded to a multiple of 4 bytes.
				long namepos = reader.Position;
				Name = reader.ReadPascalString();

				int namepadding = (int)((reader.Position - namepos) % 4);
				reader.Advance(namepadding);

				long endExtraDataPos = extraDataPos + extraDataLength;

				// Additional layer Info
				try
				{
					// Tagged info blocks are read until the end of the extra data. If parsing
					// throws, the catch moves the reader to that end so the next record starts in
					// the right place.
					while (reader.Position < endExtraDataPos)
					{
						Layer.LayerInfo info = Layer.LayerInfo.LoadFromFile(reader);

						if (info != null)
						{
							switch (info.Key)
							{
								case "luni":
									// The Unicode name replaces the Pascal name read above.
									Name = info.Name;
									break;
								case "lsct":
									IsGroup = info.IsGroup;
									IsGroupEnd = info.isGroupEnd;
									break;
								default:
									break;
							}
						}
					}
				}
				catch
				{
					reader.Position = endExtraDataPos;
				}

				if (uplog)
				{
					Debug.LogError("Layer name: " + Name);
				}
				return true;
			}



			/// <summary>
			/// One tagged block from a layer's additional info. Only the group divider and Unicode
			/// name keys are decoded; any other key's payload is kept raw in Data.
			/// </summary>
			public class LayerInfo
			{
				public string Key;
				public string Name;
				public bool IsGroup;
				public bool isGroupEnd;
				public string BlendMode;

				public byte[] Data;
				public static LayerInfo LoadFromFile(PSDStreamReader reader)
				{
					string signature = reader.ReadString(4);
					if (signature != "8BIM")
					{
						Debug.LogError("Wrong signature");
						return null;
					}

					LayerInfo layerInfo = new LayerInfo();
					layerInfo.Key = reader.ReadString(4); // key signature
					int layerInfoLength = reader.ReadInt32();
					// End of this block's payload. A handler that reads less is followed by a seek
					// to it.
					long layerInfoEndPos = reader.Position + layerInfoLength;

					switch (layerInfo.Key)
					{
						case "lsct":
							// A layer that is just a marker that specifies group
							// start or end. Divider type: 1, 2, 3
							// (other: 0 = any other type of layer)
							int sectionDividerSetting = reader.ReadInt32();
							if (sectionDividerSetting == 1 || sectionDividerSetting == 2)
							{
								// start of a group or open/close folder
								layerInfo.IsGroup = true;
							}

							if (sectionDividerSetting == 3) // bounding
							{
								// end of a group
								layerInfo.isGroupEnd = true;
							}

							// A length of 12 leaves room, after the 4-byte divider type, for a
							// signature and a blend mode key.
							if (layerInfoLength == 12)
							{
								// display setting
								string blendSignature = reader.ReadString(4);
								if (blendSignature == "8BIM")
								{
									layerInfo.BlendMode = reader.ReadString(4);
								}
							}
							break;
						case "luni":
							layerInfo.Name = reader.ReadUnicodeString();
							break;
						default:
							layerInfo.Data = reader.ReadBytes(layerInfoLength);
							break;
					}

					if (reader.Position < layerInfoEndPos)
					{
						reader.Position = layerInfoEndPos;
					}

					return layerInfo;
				}
			}
		}

		/// <summary>
		/// Geometry and flags of a layer's mask. ImageData is filled later by LoadLayers from the
		/// channel with ID -2.
		/// </summary>
		public class Mask
		{
			public Rectangle Rect;
			public byte[] ImageData;
			public byte DefaultColor; // 0 or 255
			public byte Flags;

			protected Mask()
			{

			}

			/// <summary>
			/// The block is size-prefixed. After the fixed fields, the reader is set to the block's
			/// end, so any bytes not parsed here are skipped.
			/// </summary>
			public static Mask LoadMask(PSDStreamReader reader)
			{
				Mask mask = new Mask();
				uint maskSize = reader.ReadUInt32();
				long prevPos = reader.Position;

				mask.Rect = new Rectangle();
				mask.Rect.Y = reader.ReadInt32();
				mask.Rect.X = reader.ReadInt32();
				mask.Rect.Height = reader.ReadInt32() - mask.Rect.Y;
				mask.Rect.Width = reader.ReadInt32() - mask.Rect.X;

				mask.DefaultColor = reader.ReadByte(); // 0 or 255
				mask.Flags = reader.ReadByte();

				reader.Position = prevPos + maskSize;
				return mask;
			}
		}

		/// <summary>
		/// One colour, alpha or mask plane of a layer. Load reads only the header; LoadData later
		/// reads and decodes the pixels into one byte per pixel.
		/// </summary>
		public class Channel
		{
			public int ID;
			public byte[] ImageData;
			public Rectangle Rect;

			/// <summary>
			/// Byte length from the record, which includes the 2-byte compression field; LoadData
			/// subtracts it.
			/// </summary>
			protected int dataCount;
			protected int bytesPerRow;
			protected int totalBytes;

			protected Channel()
			{

			}

			public static Channel Load(PSDStreamReader reader)
			{
				Channel ch = new Channel();
				ch.ID = reader.ReadInt16();
				ch.dataCount = reader.ReadInt32();
				return ch;
			}

			/// <summary>
			/// Sizes the output by the given rect: for example, a 4×3 rect needs 12 bytes with 4
			/// per row.
			/// </summary>
			public void LoadData(PSDStreamReader reader, Rectangle rect)
			{
				Rect = rect;
				bytesPerRow = rect.Width;
				totalBytes = rect.Width * rect.Height;

				PSDImageCompression compression = (PSDImageCompression)reader.ReadInt16();
				dataCount -= 2;
				byte[] originalData = null;
				switch (compression)
				{
					case PSDImageCompression.Raw:
						ImageData = reader.ReadBytes(dataCount);
						break;
					case PSDImageCompression.Rle:
						// RLE: reading line lengths
						int lineLengthsDataSize = 2 * rect.Height;
						reader.Advance(lineLengthsDataSize);
						dataCount -= lineLengthsDataSize;

						// Reading all data
						originalData = reader.ReadBytes(dataCount);
						ImageData = new byte[totalBytes];

						RLEDecompress(originalData);
						break;
					case PSDImageCompression.Zip:
					case PSDImageCompression.ZipPrediction:
						// We should skip first 2 bytes as they are part of ZLIB header,
						// see https://www.ietf.org/rfc/rfc1950.txt for details
						originalData = reader.ReadBytes(dataCount);
						ImageData = new byte[totalBytes];
						MemoryStream compressedData = new MemoryStream(originalData);
						compressedData.ReadByte();
						compressedData.ReadByte();
						var inf = new System.IO.Compression.DeflateStream(compressedData, System.IO.Compression.CompressionMode.Decompress);
						// With throwOnEndOfStream false, a short stream returns fewer bytes
						// instead of throwing. The shortfall is logged and the unfilled bytes stay
						// 0.
						var size = inf.ReadAtLeast(ImageData, totalBytes, false);
						if (size != totalBytes)
						{
							Debug.LogError("Wrong data decompression.");
						}
						if (compression == PSDImageCompression.ZipPrediction)
						{
							// undo the prediction: in each row a byte holds its difference to the byte before it
							for (int i = 0; i < totalBytes; ++i)
								if (i % bytesPerRow != 0)
									ImageData[i] += ImageData[i - 1];
						}
						break;
				}
			}

			/// <summary>
			/// Decodes each row until bytesPerRow output bytes are written. A flag of 0 falls into
			/// the repeat branch with count 1, which writes the one following byte exactly as a
			/// literal run would. Example: flag 2 copies 3 bytes; flag -3 followed by 7 writes 7
			/// four times.
			/// </summary>
			protected void RLEDecompress(byte[] source)
			{
				MemoryStream stream = new MemoryStream(source);
				for (int y = 0; y < Rect.Height; ++y)
				{
					int destOffset = y * bytesPerRow;
					int byteCounter = bytesPerRow;
					while (byteCounter > 0)
					{
						sbyte flag = (sbyte)stream.ReadByte();
						if (flag > 0)
						{
							// Next flag+1 (c) bytes are to be copied as they are
							int count = flag + 1;
							stream.Read(ImageData, destOffset, count);
							byteCounter -= count;
							destOffset += count;
						}
						else if (flag > -128)
						{
							// Next byte (flag) is to be repeated 1-flag (c) times
							int count = 1 - flag;
							byte b = (byte)(stream.ReadByte());
							for (int i = 0; i < count; ++i)
							{
								ImageData[destOffset + i] = b;
							}
							byteCounter -= count;
							destOffset += count;
						}
						// Note: value -128 == 128 (0x80) is to be skipped
					}
				}
			}
		}
	}
}
