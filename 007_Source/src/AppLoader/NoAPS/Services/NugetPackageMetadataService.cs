using System;
using System.Linq;
using System.Net.Http;
using System.Runtime;

namespace zalrator.AppLoader.Services
{
    public class NugetPackageMetadataService
    {
        private const string PackageDisplayMetadataUriTemplate = "https://api.nuget.org/v3/registration5-semver1/{0}/index.json";

        public string GetUpperVersion(string id)
        {
            var metadata = GetMetadataUri(id);
            if(string.IsNullOrEmpty(metadata)) return null;
            var value = RequestUtils.DownloadString(metadata);
            var model = GetMetadataTemplateModel(value);
            return GetLastVersion(model);
        }

        private string GetMetadataUri(string id)
        {
            var idLower = id.ToLower();
            var uri = string.Format(PackageDisplayMetadataUriTemplate, idLower);
            
            return uri;
        }
        private string GetLastVersion(MetadataTemplateModel model)
        {
            bool ListedAndNotBeta(ItemCatalog itemCatalog)
                => itemCatalog.catalogEntry.listed && !itemCatalog.catalogEntry.version.Contains("-");

            var itemLast = model.items.Last();

            var upper = itemLast.upper;
            if(upper.Contains("-"))
            {
                upper = upper.Substring(0, upper.IndexOf("-"));
                var itemLastListed = itemLast.items.LastOrDefault(ListedAndNotBeta);
                if(itemLastListed != null)
                    upper = itemLastListed.catalogEntry.version;
            }

            return upper;
        }
        private MetadataTemplateModel GetMetadataTemplateModel(string value)
        {
            return value.FromJson<MetadataTemplateModel>();
        }
        private class MetadataTemplateModel
        {
            public string id { get; set; }
            public string[] type { get; set; }
            public string commitId { get; set; }
            public DateTime commitTimeStamp { get; set; }
            public int count { get; set; }
            public Item[] items { get; set; }
            public object context { get; set; }
        }

        private class Item
        {
            public string id { get; set; }
            public string type { get; set; }
            public string commitId { get; set; }
            public DateTime commitTimeStamp { get; set; }
            public int count { get; set; }
            public ItemCatalog[] items { get; set; }
            public string parent { get; set; }
            public string lower { get; set; }
            public string upper { get; set; }
        }

        private class ItemCatalog
        {
            public string id { get; set; }
            public string type { get; set; }
            public string commitId { get; set; }
            public DateTime commitTimeStamp { get; set; }
            public CatalogEntry catalogEntry { get; set; }
            public string packageContent { get; set; }
            public string registration { get; set; }
        }

        private class CatalogEntry
        {
            public string id { get; set; }
            public string type { get; set; }
            public string authors { get; set; }
            public string description { get; set; }
            public bool listed { get; set; }
            public string title { get; set; }
            public string version { get; set; }
        }
    }
}
