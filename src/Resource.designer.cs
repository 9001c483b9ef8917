#pragma warning disable 1591

namespace velvivan {
    
    
    /// <summary>
    /// Fallback clase with precompiled debugging constants.
    /// </summary>
    public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
        
        public Resource() {
        }
    }
}
#pragma warning restore 1591
