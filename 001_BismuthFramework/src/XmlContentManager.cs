using System;
using System.Collections.Generic;
using System.IO;
using Bismuth.Framework.Helpers;
using Microsoft.Xna.Framework.Content;

namespace Bismuth.Framework
{
	/// <summary>
	/// Represents a collection of assets that have been loaded.
	/// </summary>
	public class XmlContentManager
	{
		/// <summary>
		/// Files are cached by the fileName argument without case sensitivity, but the path built
		/// from it is not cached, so "a/b" and "a\b" are separate entries.
		/// </summary>
		Dictionary<string, XmlContent> _loadedXmlContent = new Dictionary<string, XmlContent>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Uses the default struct equality of AssetKey, which compares both strings ordinally, so
		/// asset lookups are case sensitive, unlike the file cache.
		/// </summary>
		Dictionary<AssetKey, object> _loadedAssets = new Dictionary<AssetKey, object>();

		ContentManager _content;
		private Type[] _assetTypes;
		private XmlContentLoadParameters _loadParameters = new XmlContentLoadParameters();
		private XmlSerializer<XmlContent> _serializer;
		public XmlContentLoadParameters LoadParameters
		{
			get { return _loadParameters; }
		}

		#region Constructor
		/// <summary>
		/// Constructs a collection of assets that have been loaded.
		/// </summary>
		/// <param name="content"></param>
		/// <param name="assetTypes"></param>
		public XmlContentManager(ContentManager content, params Type[] assetTypes)
		{
			_content = content;
			_assetTypes = assetTypes;
			// The serializer is built once with the extra asset types, so any XmlAsset subclass
			// used in content files must be passed to this constructor.
			_serializer = new XmlSerializer<XmlContent>(assetTypes);
		}
		#endregion

		/// <summary>
		/// The content manager that the XML content manager uses to actually load assets.
		/// </summary>
		public ContentManager Content
		{
			get { return _content; }
		}

		/// <summary>
		/// Loads an "asset" of any type.  This is not an ContentFile asset.  This will load
		/// using an engine's content manager.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="assetName"></param>
		/// <returns></returns>
		public T Load<T>(string assetName)
		{
			return _content.Load<T>(assetName);
		}

		/// <summary>
		/// Loads a file from XML and creates an asset.
		/// </summary>
		/// <typeparam name="T">The type of asset to create and return.</typeparam>
		/// <param name="fileName">The first part of the path of the file to open, it assumes a ".xml" extension</param>
		/// <param name="assetName">The name attribute of the asset to load and return.</param>
		/// <returns>The asset. An internal list of assets are kept so that duplicate assets aren't created.</returns>
		public T Load<T>(string fileName, string assetName)
		{
			return Load<T>(fileName, assetName, false);
		}

		/// <summary>
		/// Loads a file from XML and creates an asset.
		/// </summary>
		/// <typeparam name="T">The type of asset to create and return.</typeparam>
		/// <param name="fileName">The first part of the path of the file to open, it assumes a ".xml" extension</param>
		/// <param name="assetName">The name attribute of the asset to load and return.</param>
		/// <param name="parameters">The load parameters that have been set to alter how content is loaded.</param>
		/// <returns>The asset. An internal list of assets are kept so that duplicate assets aren't created.</returns>
		public T Load<T>(string fileName, string assetName, XmlContentLoadParameters parameters)
		{
			return Load<T>(fileName, assetName, false, parameters);
		}

		/// <summary>
		/// Loads a file from XML and creates an asset.
		/// </summary>
		/// <typeparam name="T">The type of asset to create and return.</typeparam>
		/// <param name="fileName">The first part of the path of the file to open, it assumes a ".xml" extension</param>
		/// <param name="assetName">The name attribute of the asset to load and return.</param>
		/// <param name="newInstance">If true, this will load a new object instead of returning an existing, shared instance.</param>
		/// <returns>The asset. An internal list of assets are kept so that duplicate assets aren't created.</returns>
		public T Load<T>(string fileName, string assetName, bool newInstance)
		{
			return Load<T>(fileName, assetName, newInstance, LoadParameters);
		}

		/// <summary>
		/// Loads a file from XML and creates an asset.
		/// </summary>
		/// <typeparam name="T">The type of asset to create and return.</typeparam>
		/// <param name="fileName">The first part of the path of the file to open, it assumes a ".xml" extension</param>
		/// <param name="assetName">The name attribute of the asset to load and return.</param>
		/// <param name="newInstance">If true, this will load a new object instead of returning an existing, shared instance.</param>
		/// <param name="parameters">The load parameters that have been set to alter how content is loaded.</param>
		/// <returns>The asset. An internal list of assets are kept so that duplicate assets aren't created.</returns>
		public T Load<T>(string fileName, string assetName, bool newInstance, XmlContentLoadParameters parameters)
		{
			// A new instance bypasses the asset cache but still reuses the cached parsed file.
			if (newInstance)
			{
				return (T)LoadNewInstance(fileName, assetName, parameters);
			}

			// Check whether this asset has been loaded before.
			object existing;
			AssetKey key = new AssetKey(fileName, assetName);
			if (!_loadedAssets.TryGetValue(key, out existing))
			{
				// First time this asset is loaded.
				existing = LoadNewInstance(fileName, assetName, parameters);
				_loadedAssets.Add(key, existing);
			}

			return (T)existing;
		}

		/// <summary>
		/// Loads a new instance of the XmlAsset.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="assetName"></param>
		/// <returns></returns>
		private object LoadNewInstance(string fileName, string assetName, XmlContentLoadParameters parameters)
		{
			// Clean up the filename and make sure it has a .xml extension.
			string path = GetCleanPath(Content.RootDirectory + Path.DirectorySeparatorChar + fileName + ".xml");

			// Get the xml content for this file.
			XmlContent xmlContent;
			// Make sure this file hasn't been loaded before...
			if (!_loadedXmlContent.TryGetValue(fileName, out xmlContent))
			{
				// First time this file is loaded.
				Console.WriteLine("Loading content file: {0}", path);
				// The file is deserialized only once until Unload; later changes on disk are not
				// seen. An empty file holds no assets.
				xmlContent = _serializer.Load(path, FileMode.Open, new XmlContent());
				_loadedXmlContent.Add(fileName, xmlContent);
			}

			// Find the entry in the file that has it's name property set to the assetName
			foreach (XmlAsset asset in xmlContent)
			{
				// Asset names are compared case sensitively, and the first match wins when names
				// repeat within a file.
				if (asset.Name == assetName)
				{
					return asset.Load(this, parameters);
				}
			}
			// Also thrown when assetName is null and no asset has a null Name.
			throw new Exception(string.Format("Asset '{0}' not found in content file '{1}'", assetName, fileName));
		}

		/// <summary>
		/// Normalizes the directory separators of a file path.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		string GetCleanPath(string path)
		{
			return path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Unloads assets loaded in this manager.
		/// </summary>
		public void Unload()
		{
			// Only the caches are cleared; the underlying ContentManager is not unloaded, and
			// objects already handed out remain in use.
			_loadedXmlContent.Clear();
			_loadedAssets.Clear();
		}

		/// <summary>
		/// Used as a dictionary key through ValueType's default Equals and GetHashCode.
		/// </summary>
		struct AssetKey
		{
			public string FileName;
			public string AssetName;

			public AssetKey(string fileName, string assetName)
			{
				FileName = fileName;
				AssetName = assetName;
			}
		}
	}
}
