/*
 * Wraps a language extension string for list display; ToString returns the name that
 * ClientCulture.GetName gives for that extension.
 */
#region

using GarneVio.Resources;

#endregion

namespace GarneVio.Client.Facade.Options
{
    public class LanguageItem
    {
        public LanguageItem(string @extension)
        {
            Extension = @extension;
        }

        public string Extension { get; private set; }

        public override string ToString()
        {
            return GetCaption();
        }

        private string GetCaption()
        {
            return ClientCulture.GetName(Extension);
        }
    }
}
