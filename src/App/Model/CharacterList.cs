/*
 * A server list of characters, cached under c_character_list and built from a WWW answer or JSON
 * through CreateWithList.
 */
using UnityEngine;

namespace App.Model
{
    public class CharacterList : APIResponse
    {
        public Character[] items;

        public CharacterList()
        {
        }

        public CharacterList(Character[] items)
        {
            this.items = items;
        }

        protected override string GetCacheKey()
        {
            return "c_character_list";
        }
        
        /// <summary>
        /// The cast needs the array to be a Character[] at runtime; an AppModel[] of any other
        /// runtime type throws InvalidCastException.
        /// </summary>
        protected override void SetList(AppModel[] items)
        {
            this.items = (Character[])items;
        }

        public override APIResponse CreateNew(WWW www)
        {
            return CreateWithList<CharacterList, Character>(www);
        }

        public override APIResponse CreateNew(string jsonText)
        {
            return CreateWithList<CharacterList, Character>(jsonText);
        }

        /// <summary>
        /// Unlike BrandList and GameStageList, the cache lookup here passes the id through to
        /// CreateFromCacheById.
        /// </summary>
        public override APIResponse CreateFromCache(string id)
        {
            return CreateFromCacheById<CharacterList>(id);
        }
    }
}
