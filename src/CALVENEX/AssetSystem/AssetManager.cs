/*
 * Keeps one shared cache of AssetSprite entries and hands out their sprites, creating an entry the
 * first time a link or id is asked for. Creating an entry by link or id starts its loading inside
 * AssetSprite, so a returned sprite may still be null until that finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace CALVENEX.AssetSystem
{
    public static class AssetManager
    {
        /// <summary>
        /// Searched linearly on every call, and nothing here removes entries, so each distinct link
        /// or id stays cached for the rest of the run.
        /// </summary>
        static List<AssetSprite> assets = new List<AssetSprite>();

        public static void Load(string link)
        {
            // A link that is already cached is ignored, so repeated calls do not start a second
            // download.
            if (assets.Any(x => x.link == link) == false)
            {
                if (link != null && link.Length > 0)
                {
                    AssetSprite asset = new AssetSprite();
                    asset.link = link;
                    assets.Add(asset);
                }
            }
        }

        public static AssetSprite GetAssetSpriteLink(string link)
        {
            if (link == null || link.Length == 0)
                return null;
            var result = assets.Find(x => x.link == link);
            if (result == null)
            {
                result = new AssetSprite();
                result.link = link;
                assets.Add(result);
            }

            return result;
        }
        public static Sprite GetSpriteLink(string link)
        {
            if (link == null || link.Length == 0)
                return null;
            var result = assets.Find(x => x.link == link);
            if (result == null)
            {
                result = new AssetSprite();
                result.link = link;
                assets.Add(result);
            }

            return result.sprite;
        }

        public static Sprite GetSprite(string id)
        {
            if (id == null || id.Length == 0)
                return null;
            var result = assets.Find(x => x.id == id);
            if (result == null)
            {
                result = new AssetSprite(id);
                assets.Add(result);
            }

            return result.sprite;
        }
    }
}
