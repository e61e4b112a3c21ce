// Stand-in for Twity.DataModels.Core (the Twity web-API client): the shapes of the API's answers.
using System;

namespace Twity.DataModels.Core
{
    /// <summary>The answer of "media/upload".</summary>
    [Serializable]
    public class UploadMedia
    {
        public long media_id;
    }
}
