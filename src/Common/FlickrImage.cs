using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// One entry of the photo list: where the photo and its thumbnail are fetched from, its page,
    /// owner, title and tags.
    /// </summary>
    public class FlickrImage
    {
        public Uri ImageUri { get; set; }
        public Uri ThumbnailUri { get; set; }
        public Uri Uri { get; set; }
        public string OwnerName { get; set; }
        public string Title { get; set; }
        public IEnumerable<string> Tags { get; set; }
    }
}
