using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in player loop is one static scene: tests that run frames must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalraDor.Tests
{
	public class ScrollViewTests
	{
		/// <summary>
		/// The list harness (CsScrollViewTest) in the scene the host builds: 30 rows laid out
		/// downward, and a click on a row logs its text.
		/// </summary>
		[Fact]
		public void ScrollViewTestFillsThirtyRowsAndLogsTheClickedRow()
		{
			GameObject root = new GameObject("CsScrollViewTest");
			root.AddComponent<RectTransform>();
			GameObject viewport = new GameObject("Viewport");
			viewport.transform.SetParent(root.transform, false);
			GameObject content = new GameObject("Content");
			content.AddComponent<RectTransform>();
			content.transform.SetParent(viewport.transform, false);
			CsScrollViewTest view = root.AddComponent<CsScrollViewTest>();

			UnityEngine.Player.RunFrame();
			UnityEngine.Player.RunFrame();

			Assert.Equal(30, view.Contents.Count);
			Assert.Equal(600f, view.ContentRect.sizeDelta.y);
			Assert.Equal(-30f, view.Contents[1].Position.y);
			Assert.Equal("Text : 5", view.Contents[5].Text);

			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				view.Contents[3].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("Text : 3", log.ToString());

			UnityEngine.Object.Destroy(root);
			UnityEngine.Player.RunFrame();
		}
	}
}
