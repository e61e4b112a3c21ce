/*
 * Caches AtxImage objects by file name, lower-cased on read, and loads through FeScript.LoadImage
 * on a miss. A failed load is not cached, so the next call tries to load it again. ReleaseAll
 * releases every cached name and empties the cache.
 */
using DalraDor;
using System.Collections.Generic;

namespace DalraDor
{
	namespace Module
	{
		namespace FeScript
		{
			using static global::DalraDor.Module.ModuleFeScript;

			internal class ImageFileManager
			{
				public AtxImage ReadAtxImage(string filename)
				{
					filename = filename?.ToLower();
					if (filename == null) { return null; }

					if (imageMap.ContainsKey(filename)) { return imageMap[filename]; }

					AtxImage im = FeScript.LoadImage(filename);
					if (im == null) { return null; }
					imageMap.Add(filename, im);
					return im;
				}

				public AtxImage GetAtxImage(string filename)
				{
					// The name is used as given, not lower-cased, so it only matches names already
					// passed in lower case.
					if (!imageMap.ContainsKey(filename)) { return null; }
					return imageMap[filename];
				}

				public void ReleaseAll()
				{
					foreach (string filename in imageMap.Keys)
					{
						FeScript.ReleaseImage(filename);
					}

					imageMap.Clear();
				}

				private Dictionary<string, AtxImage> imageMap = new Dictionary<string, AtxImage>();
			}
		}
	}
}
