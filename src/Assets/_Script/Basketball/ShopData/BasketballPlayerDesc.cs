/*
 * Describes a buyable player: prefab name, material path, name, ratings, price and face material,
 * filled from a JSON node by ONJSONDeserialize. Code such as InstantiatePlayer and the shop reads
 * the values through read-only properties; no setter exists except for Skills.
 */
using UnityEngine;
using System.IO;

using Framework.IO;

namespace RalreVio
{
    public class BasketballPlayerDesc : IJSONSerializer
    {
        string _prefab;
        string _name;
        string _material;

        float _shoot;
        float _speed;
        float _jump;
        float _rateFire;
        float _defense;
        int _price;

        /// <summary>
        /// Loaded from Resources at deserialization, not from the Material path string.
        /// </summary>
        Material _face;

        public Material Face
        {
            get
            {
                return _face;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Not filled by ONJSONDeserialize, so it stays unset unless a caller assigns it.
        /// </summary>
        public BasketballSkills Skills { get; set; }

        public string PrefabName
        {
            get
            {
                return _prefab;
            }
        }

        /// <summary>
        /// MaterialFile as Path
        /// </summary>
        public string Material
        {
            get
            {
                return _material;
            }
        }

        /// <summary> Marca de velocidad
        /// Velocidad
        /// <returns>Velocidad de 0 a 1</returns>
        /// </summary>
        public float Speed
        {
            get
            {
                return _speed;
            }
        }

        /// <summary> Marca de defensa 
        /// Defensa
        /// <returns>Defensa de 0 a 1</returns>
        /// </summary>
        public float Defense
        {
            get
            {
                return _defense;
            }
        }

        /// <summary> Marca de salto
        /// Salto
        /// <returns>Salto de 0 a 1</returns>
        /// </summary>
        public float Jump
        {
            get
            {
                return _jump;
            }
        }

        /// <summary> Marca de tiro
        /// Tiro
        /// <returns>Tiro de 0 a 1</returns>
        /// </summary>
        public float Shoot
        {
            get
            {
                return _shoot;
            }
        }

        /// <summary> Precio del jugador
        /// Precio
        /// <returns>Precio en unidades</returns>
        /// </summary>
        public int Price
        {
            get
            {
                return _price;
            }
        }

        public void OnJSONSerialize(JSONNode json, out JSONSerializerResult result)
        {
            result = JSONSerializerResult.Success;
        }

        public void ONJSONDeserialize(JSONNode json, out JSONSerializerResult result)
        {
            // Success is reported before any key is read, so the result never reports a failure
            // from this method.
            result = JSONSerializerResult.Success;

            _prefab = json["Prefab"];
            _material = json["Material"];
            // The JSON keys differ from the property names: "Velocity" feeds Speed and "Accuracy"
            // feeds Shoot.
            _speed = json["Velocity"].AsFloat;
            _shoot = json["Accuracy"].AsFloat;
            _defense = json["Defense"].AsFloat;
            _jump = json["Jump"].AsFloat;
            _name = json["Name"];
            _rateFire = json["Ratefire"].AsFloat;
            _price = json["Price"].AsInt;
            // Resources.Load returns null when nothing exists under "Materials/" plus the value,
            // and the as-cast gives null for a non-material asset; in both cases Face is null.
            _face = Resources.Load("Materials/" + json["Face"]) as Material;
        }
    }
}
