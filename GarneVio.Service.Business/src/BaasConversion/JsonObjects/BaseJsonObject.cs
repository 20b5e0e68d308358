/*
 * Gives each subclass a ToString that serializes it to JSON, then passes the text through
 * UnicodeHelper.EncodeNonAsciiCharacters.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects
{
    using Newtonsoft.Json;

    public class BaseJsonObject {
        public override string ToString()
        {
            return  UnicodeHelper.EncodeNonAsciiCharacters(JsonConvert.SerializeObject(this));
        }
    }
}
