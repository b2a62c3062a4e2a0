/*
 * Loads and saves one screenshot per stage. Loading reads the PNG at persistentDataPath under the
 * stage's text, and when that file is missing it falls back to the Resources sprite at IconPath.
 * Saving runs only during gameplay. It renders the main camera into an off-screen texture over
 * several frames, crops a strip, writes it as PNG to the same path and emits the texture.
 */
using System;
using System.IO;
using CutTheBalloon.Database;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CutTheBalloon.Edit
{
	public static class Screenshot
	{
		/// <summary>
		/// Depth buffer bits for the capture RenderTexture.
		/// </summary>
		public const int BitType = 16;
        public const int SSWidth = 320;
        public const int SSHeight = 568;

        public static IObservable<Sprite> LoadScreenshotAsObservable(Database.Stage stage)
		{
            var isEditEnable = true;
            return isEditEnable
                ? LoadPlayerGameScreenshotAsObservable(stage)
                : LoadDefaultGameScreenshotAsObservable(stage);
        }
		
		private static IObservable<Sprite> LoadPlayerGameScreenshotAsObservable(Database.Stage stage)
        {
            var filePath = Path.Combine(Application.persistentDataPath, $"{stage.Text}.png");

            // スクリーンショットを撮ったことがない
            if (!File.Exists(filePath))
            {
                return LoadDefaultGameScreenshotAsObservable(stage);
            }
            
            var fileData = File.ReadAllBytes(filePath);
            // The 2x2 size is a placeholder; LoadImage resizes the texture to the image's real
            // dimensions.
            var texture2D = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            texture2D.LoadImage(fileData);

            // Vector2.zero places the sprite pivot at its bottom-left corner.
            var sprite = Sprite.Create(
                texture2D,
                new Rect(0f, 0f, texture2D.width, texture2D.height),
                Vector2.zero
            );

            return Observable.Return(sprite);
        }

        private static IObservable<Sprite> LoadDefaultGameScreenshotAsObservable(Database.Stage stage)
        {
            // The asset is null when the path does not hold a Sprite.
            return Resources
                .LoadAsync<Sprite>(stage.IconPath)
                .AsAsyncOperationObservable()
                .Where(request => request.isDone)
                .Select(req => req.asset as Sprite);
        }
		
        public static IObservable<Texture2D> SaveScreenshotAsObservable(Database.Stage stage, bool isGamePlay)
        {
                if (isGamePlay)
                {
                    return SaveGameScreenshotAsObservable(stage);
                }

                // Outside gameplay the sequence completes without a texture and nothing is
                // written.
                return Observable.Empty<Texture2D>();
        }
        
        private static IObservable<Texture2D> SaveGameScreenshotAsObservable(Database.Stage stage)
        {
			return Observable
				.Create<Texture2D>(observer =>
				{
					// Height is 568 × 2 = 1136, and the width follows the screen aspect with
					// integer math: on a 1080×1920 screen, 1136 × 1080 / 1920 = 639.
					var height = SSHeight * 2;
					var width = height * Screen.width / Screen.height;
				
					var rt = new RenderTexture(width, height, BitType, RenderTextureFormat.ARGB32);
					// The inner subscription is returned from Create, so disposing the outer
					// subscription disposes the frame chain as well.
					return Observable
						.NextFrame(FrameCountType.EndOfFrame)
						.Do(_ =>
						{
							// 指定したRenderTextureに描画するようにする
							Camera.main.targetTexture = rt;
							// Renders once at end of frame into rt; the next frame points the
							// camera back to the screen, and the read happens one frame after
							// that.
							Camera.main.Render();
						})
						.Concat(Observable
							.NextFrame()
							.Do(_ =>
							{
								// 指定したRenderTextureに描画するのを解除する
								Camera.main.targetTexture = null;
							}))
						.Concat(Observable
							.NextFrame())
						.DoOnCompleted(() =>
						{
							// アクティブなRenderTextureを変更する
							RenderTexture.active = rt;
							// The read skips 100 pixel rows at the rectangle origin and 150 at the
							// far edge: 1136 − 250 = 886 rows, covering rows 100 to 985.
							var screenShot = new Texture2D(width, height - 250, TextureFormat.ARGB32, false);
							// ReadPixels copies from RenderTexture.active, which is why rt was
							// made active just before.
							screenShot.ReadPixels(new Rect(0, 100, width, height - 250), 0, 0);
							screenShot.Apply();

							// アクティブなRenderTextureを元に戻す
							RenderTexture.active = null;
		
							// 一時的に利用していたRenderTextureを破棄
							Object.Destroy(rt);

							var bytes = screenShot.EncodeToPNG();
							// The same path the loader checks, so a later load returns this
							// capture; stages that share the same text share one file.
							var filePath = Path.Combine(Application.persistentDataPath, $"{stage.Text}.png");
							File.WriteAllBytes(filePath, bytes);
							
							// Emits only after the PNG has been written.
							observer.OnNext(screenShot);
							observer.OnCompleted();
						})
						.SubscribeOnMainThread()
						.Subscribe();
				})
				.SubscribeOnMainThread();
		}
    }
}
