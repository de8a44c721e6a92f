/*
 * Wraps one image asset that is filled from a disk cache under the persistent data folder or,
 * failing that, downloaded over HTTP and then written to that cache. Setting link derives the id
 * from the text after the last slash, and the id setter tries the disk file first; the HTTP
 * request that follows is skipped when the disk already produced a sprite. The texture setter
 * builds the sprite, so sprite stays null until one source succeeds, and neither load runs while
 * TechManager.midMemory is true.
 */
using CALVENEX.HTTP;
using System;
using System.IO;
using UnityEngine;

namespace CALVENEX.AssetSystem
{
    [Serializable]
    public class AssetSprite
    {
        private Sprite _sprite;
        private Texture2D _texture;
        /// <summary>
        /// loadingHTTP blocks a second request while a download is pending and is cleared in the
        /// callback whether or not it succeeded; loadingDisk is set and cleared within one
        /// LoadFromFile call.
        /// </summary>
        private bool loadingHTTP, loadingDisk = false;
        public string _id = string.Empty;
        public string _link = string.Empty;

        public AssetSprite()
        {

        }

        public AssetSprite(string id)
        {
            this.id = id;
        }

        static string folder
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "assets");
            }
        }

        public string id
        {
            get
            {
                return _id;
            }
            private set
            {
                // Null, empty or unchanged values are ignored, so assigning the same id again does
                // not reload the file.
                if (value != null && value.Length > 0 && value != id)
                {
                    _id = value;
                    if (TechManager.midMemory == false)
                        LoadFromFile();
                }
            }
        }

        public string link
        {
            get
            {
                return _link;
            }
            set
            {
                if (value != null && value.Length > 0 && value != link)
                {
                    _link = value;
                    id = GetId(link);
                    if (TechManager.midMemory == false)
                        LoadFromHTTP();
                }
            }
        }

        Texture2D texture
        {
            get
            {
                return _texture;
            }
            set
            {
                _texture = value;
                // Builds a sprite over the whole texture with its pivot at the centre; a null
                // texture leaves the previous sprite in place.
                if (value != null)
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        public Sprite sprite
        {
            get
            {
                return _sprite;
            }
            private set
            {
                _sprite = value;
            }
        }

        string path
        {
            get
            {
                return Path.Combine(folder, id);
            }
        }

        void LoadFromHTTP()
        {
            try
            {
                // An unparsable or relative link makes the Uri constructor throw, and the empty
                // catch turns that into no load at all.
                Uri uriResult = new Uri(link);
                if (uriResult == null)
                    return;

                if (loadingHTTP == false && sprite == null)
                {
                    loadingHTTP = true;

                    CALVENEX.HTTP.HTTPWrapper.RequestNew(link, x =>
                    {
                        if (x.success)
                        {
                            HTTPResponseImage response = x as HTTPResponseImage;
                            if (response != null && response.image)
                            {
                                texture = response.image;
                                SaveToFile();

                                Logger.Log("AssetSprite [" + id + "]: loaded image from server.");
                            }
                        }

                        loadingHTTP = false;
                    }, HTTPRequestKind.GETIMAGE, false);
                }
            }
            catch
            {
            }
        }

        void SaveToFile()
        {
            if (texture != null)
            {
                byte[] bytes;
                // The format follows the id: an id containing ".jpg" is stored as JPEG and
                // anything else as PNG, so "a.jpeg" is written as PNG bytes.
                if (id.Contains(".jpg"))
                    bytes = texture.EncodeToJPG();
                else
                    bytes = texture.EncodeToPNG();

                try
                {
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(path, bytes);
                }
                catch (Exception e)
                {
                    Logger.LogError("AssetSprite [" + id + "]: can't write image: " + e.Message + ".");
                }
            }
        }

        void LoadFromFile()
        {
            try
            {
                if (loadingDisk == false && sprite == null)
                {
                    loadingDisk = true;
                    Texture2D _texture = null;
                    if (File.Exists(path))
                    {
                        var bytes = File.ReadAllBytes(path);
                        // The 2x2 size is only a placeholder, because LoadImage resizes the
                        // texture to the decoded image; a false result discards it so no sprite is
                        // built from bad bytes.
                        _texture = new Texture2D(2, 2);
                        if (!_texture.LoadImage(bytes))
                            _texture = null;
                    }

                    if (_texture != null)
                    {
                        texture = _texture;
                    }

                    loadingDisk = false;
                }
            }
            catch(Exception e)
            {
                loadingDisk = false;
                Logger.Log("AssetSprite: cannot load from file: " + e);
            }
        }

        public static string GetId(string s)
        {
            // Keeps the text after the last slash, e.g. "img/a.png" gives index 3 and returns
            // "a.png"; with no slash the index is -1 and the whole string is kept. A null s
            // throws.
            int lastIndex = s.LastIndexOf("/");
            return s.Remove(0, lastIndex + 1);
        }
    }
}
