// Stands in for the Moments GIF recorder: it cannot render, so Save writes an empty placeholder file and reports it saved.
using System;
using System.IO;
using UnityEngine;

namespace Moments
{
	public class Recorder : MonoBehaviour
	{
		public Action OnPreProcessingDone;
		public Action<int, float> OnFileSaveProgress;
		public Action<int, string> OnFileSaved;

		private int savedCount;

		public void Setup(bool autoAspect, int width, int height, int fps, int bufferSize, int repeat, int quality)
		{
		}

		public void Record()
		{
		}

		public void Save()
		{
			OnPreProcessingDone?.Invoke();
			var id = ++savedCount;
			Directory.CreateDirectory(Application.persistentDataPath);
			var path = Path.Combine(Application.persistentDataPath, "moment-" + id + ".gif");
			File.WriteAllBytes(path, new byte[0]);
			OnFileSaveProgress?.Invoke(id, 1f);
			OnFileSaved?.Invoke(id, path);
		}
	}
}
