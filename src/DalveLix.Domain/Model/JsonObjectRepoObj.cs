/*
 * Keeps an object as a JSON string under a key with a creation date, and converts it with
 * Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;

namespace DalveLix.Domain.Model
{
    public class JsonObjectRepoObj : IHaveId
    {
        public int Id { get; set; }
        public DateTime CreationDate { get; set; }
        public string Key { get; set; }
        public string Json { get; set; }

        public T DeserializeTo<T>()
        {
            // Returns default(T) when Json is null or fails to deserialize, so parse errors never
            // escape.
            if (Json == null)
                return default(T);

            try
            {
                return JsonConvert.DeserializeObject<T>(Json);
            }
            catch
            {
                return default(T);
            }
        }

        public void SetJson(object obj)
        {
            // A null argument leaves any existing Json in place rather than clearing it.
            if (obj == null)
                return;

            Json = JsonConvert.SerializeObject(obj);
        }
    }
}
