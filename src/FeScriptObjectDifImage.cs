/*
 * Draws one frame of an atlas image as a script object. The requested id index is remapped through
 * idMap before it reaches the image, and the mapping can come from initialize parameters or
 * SetIDTable. ChangeID reloads the image from File with the mapped id and reapplies colour,
 * priority and status. Initialize, LoadImage, SetCurrentID and Clone all end in ChangeID.
 */
using DalraDor;
using static DalraDor.Module.ModuleFeScript;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	namespace Module
	{
		namespace FeScript
		{
			internal class FeScriptObjectDifImage
				: FeScriptObjectCImage
			{
				//--
				protected int currentIdIndex = 0;
				protected Dictionary<int, int> idMap = new Dictionary<int, int>();      //	ファイル番号を割り当てるIDをリマップする際に使用する
				protected string File = "";
				protected int currentId = -1;

				public FeScriptObjectDifImage(FeScriptObjectManager manager, int id)
					: base(manager, id)
				{
					objectType = FeScriptObject.ObjectType.DIFIMAGE;

					// Starts as an identity map for indices 0 to 31, so GetCurrentID returns the
					// index itself until it is remapped.
					for (int i = 0; i < 32; i++)
					{
						idMap.Add(i, i);
					}
				}

				~FeScriptObjectDifImage()
				{
				}

				public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
				{
					base.SetInitializeParam(head, param);
					for (int i = 0; i < head.Count && i < param.Count; i++)
					{
						// A head at or above 65536 carries an id-table entry: head 65539 with
						// paramInt 7 maps index 3 to 7.
						if ((int)head[i] >= 65536)
						{
							int key = (int)head[i] - 65536;
							if (idMap.ContainsKey(key))
							{
								idMap[key] = param[i].paramInt;
							}
							else
							{
								idMap.Add(key, param[i].paramInt);
							}
							continue;
						}

						if (InitializeHead.FILE == head[i])
						{
							File = param[i].paramString;
						}
						else if (InitializeHead.IDN == head[i])
						{
							currentIdIndex = param[i].paramInt;
						}
					}
				}

				//	初期化
				public override void Initialize()
				{
					// Creates the atlas graphic only when none exists yet.
					if (csGraphic == null)
					{
						var graphic = new CsGraphicAtrasTexture();
						graphic.SetStencil(10);
						csGraphic = graphic;
					}
					csObject = csGraphic;
					isAttachParent = false;
					SetPriority();
					ChangeID();
					ChangePlane();
					ApplyStatus();

					var atx = GetAtx();
					if (atx != null)
					{
						atx.UpdateKeyName(finalObjectName);
						atx.SetRenderingOrder((int)Priority);
					}
				}

				public bool ChangeID()
				{
					var atx = GetAtx();
					if (atx != null)
					{
						// Clears the old visual state before the new image is read.
						csGraphic.Invalidate(csGraphic.VisualStatusSet.Old);
						// A name containing a comma goes to the graphic's own ReadFile. Any other
						// name is fetched from the script player, read with the mapped id, and its
						// bounding box becomes the object's size.
						if (File.IndexOf(',') >= 0)
						{
							csGraphic.ReadFile(File);
						}
						else
						{
							AtxImage image = scriptPlayer.GetImage(File);
							if (image != null)
							{
								atx.SetStatusAttribute(imageAttribute);
								atx.ReadFile(image, File, GetCurrentID());
								ResetImageSize();
							}
						}
						if (csGraphic != null)
						{
							csGraphic.Status.Color = Status.Color;
						}
						SetPriority();
						csGraphic.Invalidate(csGraphic.Status);
					}
					ApplyStatus();
					// Always true, so LoadImage always goes on to ChangePlane.
					return true;
				}

				public void LoadImage(string fileName)
				{
					File = fileName;
					if (ChangeID())
					{
						ChangePlane();
					}
				}

				public int GetCurrentID()
				{
					if (idMap.ContainsKey(currentIdIndex))
					{
						return idMap[currentIdIndex];
					}
					// Indices without a mapping pass through unchanged: index 40 with the default
					// table returns 40.
					return currentIdIndex;
				}

				public void SetCurrentID(int id, bool force = false)
				{
					// Reloads only when the index changes, unless force asks for a reload anyway.
					if (currentIdIndex != id || force)
					{
						currentIdIndex = id;
						ChangeID();
					}
				}

				public void SetIDTable(int id, int no)
				{
					if (idMap.ContainsKey(id))
					{
						idMap[id] = no;
					}
					else
					{
						idMap.Add(id, no);
					}
				}

				protected void ResetImageSize()
				{
					CsGraphicAtrasTexture atx = csGraphic as CsGraphicAtrasTexture;
					if (atx == null) return;
					Size = new Vector2(atx.AtxImageGameObject.boundingBox.width, atx.AtxImageGameObject.boundingBox.height);
				}

				public bool GetAttribute(int id, out Rect rect, out int color)
				{
					rect = Rect.zero;
					color = 0;
					CsGraphicAtrasTexture atx = csGraphic as CsGraphicAtrasTexture;
					if (atx == null) return false;
					Vector2 anchor = atx.AtxImageGameObject.imageAnchor;
					CsGraphic.AttributeInfo ai = atx.GetAttribute(id);
					if (ai == null) return false;
					// Shifts the attribute by the image anchor, so the rectangle is relative to
					// the anchor point.
					rect = new Rect(new Vector2(ai.x - anchor.x, ai.y - anchor.y), new Vector2(ai.width, ai.height));
					color = ai.color;
					return true;
				}

				//--
				public bool Clone(FeScriptObjectDifImage src)
				{
					if (src == null) return false;
					base.Clone(src);
					// A new dictionary, so a later SetIDTable on either object leaves the other
					// unchanged.
					idMap = new Dictionary<int, int>(src.idMap);
					File = src.File;
					currentIdIndex = src.currentIdIndex;
					ChangeID();

					var atx = GetAtx();
					if (atx != null)
					{
						atx.SetRenderingOrder((int)Priority);
					}
					// Runs after File and the index are copied, so its ChangeID loads the source's
					// frame.
					Initialize();
					return true;
				}

				public override void Sleep()
				{
					base.Sleep();
				}

				public override void Resume()
				{
					base.Resume();
				}
			}
		}
	}
}
