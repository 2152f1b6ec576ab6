using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class FileLoader : MonoBehaviour
{
		public delegate void D_OnSpriteLoadEnd (Sprite sp);

		public delegate void D_OnAudioLoadEnd (AudioClip ac);

		public delegate void D_OnAllLoadEnd ();

		/// <summary>
		/// 全部加载完成时调用
		/// </summary>
		public D_OnAllLoadEnd De_OnAllLoadEnd;

		/// <summary>
		/// 加载文件
		/// </summary>
		public class FileLoadInfo
		{
				/// <summary>
				/// 加载的文件路径
				/// </summary>
				public string path;
				/// <summary>
				/// 文件信息
				/// </summary>
				public FileInfo fi;
				/// <summary>
				/// 加载完成后的回调函数
				/// </summary>
				public D_OnSpriteLoadEnd callback_Sprite;

				/// <summary>
				/// Only one of the two callbacks is set, depending on which Load method queued the
				/// entry.
				/// </summary>
				public D_OnAudioLoadEnd callback_Audio;
		}

		/// <summary>
		/// 待加载的事件链表
		/// </summary>
		private List<FileLoadInfo> fliList = new List<FileLoadInfo> ();

		/// <summary>
		/// 创建文件加载管理器
		/// </summary>
		public static FileLoader Create ()
	{
				return new GameObject ("FileLoader").AddComponent<FileLoader> ();
		}

		/// <summary>
		/// 加载图片
		/// </summary>
		/// <param name="path">文件路径</param>
		/// <param name="callback">加载完成后的回调函数</param>
		/// <returns>加载的结构体</returns>
		public FileLoadInfo LoadSprite (string path, D_OnSpriteLoadEnd callback)
	{
				path = "file:///" + path;
				FileLoadInfo fli = new FileLoadInfo ();
				fli.path = path;
				fli.callback_Sprite = callback;

				fliList.Add (fli);

				StartCoroutine (Load_I (fli));

				return fli;
		}

		public FileLoadInfo LoadSprite (FileInfo fi, D_OnSpriteLoadEnd callback)
	{
				// A null FileInfo returns null and queues nothing.
				if (fi == null) {
						return null;
				}

				FileLoadInfo fli = LoadSprite (fi.FullName, callback);
				// The FileInfo is attached so the finished asset is also registered with
				// ResourceDataManager.
				fli.fi = fi;

				return fli;
		}

		public FileLoadInfo LoadAudio (string path, D_OnAudioLoadEnd callback)
	{
				path = "file:///" + path;
				FileLoadInfo fli = new FileLoadInfo ();
				fli.path = path;
				fli.callback_Audio = callback;

				fliList.Add (fli);

				StartCoroutine (Load_I (fli));

				return fli;
		}

		public FileLoadInfo LoadAudio (FileInfo fi, D_OnAudioLoadEnd callback)
	{
				if (fi == null) {
						return null;
				}

				FileLoadInfo fli = LoadAudio (fi.FullName, callback);
				fli.fi = fi;

				return fli;
		}
		/// <summary>
		/// 加载文件
		/// </summary>
		/// <param name="fli">文件加载信息</param>
		IEnumerator Load_I (FileLoadInfo fli)
	{
				WWW www = new WWW (fli.path);

				// Polls once per frame until the request is done or reports an error.
				while (!www.isDone && www.error == null) {
						yield return null;
				}

				if (www.error != null) {
						Debug.LogError ("LoadError：" + www.error);
				} else if (www.isDone) {
						//图片回调
						if (fli.callback_Sprite != null) {
								Texture2D t2d = www.texture;
								// Clamp keeps edge pixels from sampling the opposite side of the
								// texture.
								t2d.wrapMode = TextureWrapMode.Clamp;

								// The sprite covers the whole texture with a centered pivot.
								Sprite sp = Sprite.Create (t2d, new Rect (Vector2.zero, new Vector2 (t2d.width, t2d.height)), new Vector2 (0.5f, 0.5f));
								if (fli.fi != null) {
										ResourceDataManager.GetInstance ().Add (fli.fi, sp);
								}
								fli.callback_Sprite (sp);
						}

						//音频回调
						if (fli.callback_Audio != null) {
								// Audio failures are caught and logged so the entry is still
								// removed below.
								try {
										AudioClip ac = www.GetAudioClip ();
										if (fli.fi != null) {
												ResourceDataManager.GetInstance ().Add (fli.fi, ac);
										}
										fli.callback_Audio (ac);
								} catch (System.Exception ex) {
										Debug.Log ("获取音乐发生错误：" + ex);
								}

						}
				}

				// Every outcome, including an error, reaches this cleanup, so the list can still
				// drain to zero.
				www.Dispose ();

				fliList.Remove (fli);

				//回调函数
				LoadEndDetection ();
		}

		/// <summary>
		/// 加载结束检测
		/// 可用于扩展单个加载完成的回调
		/// </summary>
		public bool LoadEndDetection ()
	{
				//完成加载
				if (fliList.Count <= 0) {
						// The loader destroys itself after this callback, so it cannot be reused.
						if (De_OnAllLoadEnd != null) {
								De_OnAllLoadEnd ();
						}
						//删除自己
						Destroy (gameObject);
						return true;
				}
				return false;
		}
}
