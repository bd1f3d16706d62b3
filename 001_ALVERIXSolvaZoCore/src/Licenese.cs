/*
 * Read-only model of a license record and its nested owner and plan, filled by Json.NET. OptIn
 * serialization binds only members marked JsonProperty, and those are private readonly fields that
 * only the deserializer fills. Callers read them through the underscore-prefixed getters.
 */
using Newtonsoft.Json;
namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    /// OptIn keeps the public getters out of serialization; only the marked fields are read and
    /// written.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Licenese
    {
        [JsonProperty] readonly int id;
        [JsonProperty] readonly string label;
        [JsonProperty] readonly string name;
        [JsonProperty] readonly string license_sub_domain;
        [JsonProperty] readonly Owner owner;
        [JsonProperty] readonly int license_plan_id;
        /// <summary>
        /// Nested plan object, next to the separate numeric license_plan_id.
        /// </summary>
        [JsonProperty] readonly LicensePlan license_plan;

        public int _Id => id;
        public string _Label => label;
        public string _Name => name;
        public string _LicenseSubDomain => license_sub_domain;
        public Owner _Owner => owner;
        public int _LicensePlanId => license_plan_id;
        public LicensePlan _LicensePlan => license_plan;

        //license_plan
        [JsonObject(MemberSerialization.OptIn)]
        public class LicensePlan
        {
            /// <summary>
            /// Same OptIn pattern as the outer class: private fields filled from JSON, exposed by
            /// getters.
            /// </summary>
            [JsonProperty] readonly int id;
            [JsonProperty] readonly string name;
            [JsonProperty] readonly string name_en;

            public int _Id => id;
            public string _Name => name;
            public string _Name_en => name_en;
        }

        //owner
        [JsonObject(MemberSerialization.OptIn)]
        public class Owner
        {
            /// <summary>
            /// Same OptIn pattern; the owner record is filled from the nested JSON object.
            /// </summary>
            [JsonProperty] readonly int id;
            [JsonProperty] readonly string dalnevik_id;
            [JsonProperty] readonly string name_ja;
            [JsonProperty] readonly string name_en;
            [JsonProperty] readonly string role;

            public int _Id => id;
            public string _DalnevikId => dalnevik_id;
            public string _Name_ja => name_ja;
            public string _Name_en => name_en;
        }
    }
}
