/*
 * Pairs an asset major head with a sub head under a numeric Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class DepreciationOfAsset
    {
        public int Id { get; set; }
        public string AssetsMajorHead { get; set; }
        public string AssetsSubHead { get; set; }
    }
}
