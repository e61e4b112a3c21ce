using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalraDor.Script
{
	/// <summary>
	/// The labels ("*NAME" lines) of every file of a script model, for the scene selector of the
	/// develop tool. EnumerateLabels reads the files on a worker thread; the end callback runs
	/// from ScriptModelManager.Update on the main thread.
	/// </summary>
	public class LabelManager
	{
		private readonly ScriptModel model;
		private List<KeyValuePair<string, LabelInfo>> labels = new List<KeyValuePair<string, LabelInfo>>();
		private Task<List<KeyValuePair<string, LabelInfo>>> loading;
		private Action loadingEndCallback;

		public LabelManager(ScriptModel model)
		{
			this.model = model;
		}

		/// <summary>
		/// True once the labels have been read.
		/// </summary>
		public bool IsOK { get; private set; }

		public bool IsLoading
		{
			get { return this.loading != null; }
		}

		public void SetLoadingEndCallback(Action callback)
		{
			this.loadingEndCallback = callback;
		}

		/// <summary>
		/// Starts reading the labels again, unless a read is running.
		/// </summary>
		public void EnumerateLabels()
		{
			if (this.IsLoading)
			{
				return;
			}
			var fileNames = new List<string>();
			if (this.model.TextLoader != null)
			{
				fileNames.AddRange(this.model.TextLoader.GetFileNames(this.model.FileTag));
			}
			this.loading = Task.Run(() => this.ReadLabels(fileNames));
		}

		private List<KeyValuePair<string, LabelInfo>> ReadLabels(List<string> fileNames)
		{
			var found = new List<KeyValuePair<string, LabelInfo>>();
			foreach (string fileName in fileNames)
			{
				string text = this.model.ReadText(fileName);
				if (text == null)
				{
					continue;
				}
				foreach (string line in text.Split('\n'))
				{
					string head = line.Trim(' ', '\t', '\r', '\uFEFF');
					if (head.StartsWith("*"))
					{
						string name = head.Substring(1).Split(' ', '\t')[0];
						if (name.Length > 0)
						{
							found.Add(new KeyValuePair<string, LabelInfo>(name, new LabelInfo(fileName)));
						}
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Takes the labels of a finished read and calls the end callback.
		/// </summary>
		public void Update()
		{
			if (this.loading == null || !this.loading.IsCompleted)
			{
				return;
			}
			this.labels = this.loading.Result;
			this.loading = null;
			this.IsOK = true;
			if (this.loadingEndCallback != null)
			{
				this.loadingEndCallback();
			}
		}

		/// <summary>
		/// The labels with their names, in file order; a name may stand in several files.
		/// </summary>
		public List<KeyValuePair<string, LabelInfo>> GetLabels()
		{
			return this.labels;
		}

		/// <summary>
		/// The first label of that name, or null.
		/// </summary>
		public LabelInfo FindLabel(string name)
		{
			foreach (var label in this.labels)
			{
				if (label.Key == name)
				{
					return label.Value;
				}
			}
			return null;
		}
	}
}
