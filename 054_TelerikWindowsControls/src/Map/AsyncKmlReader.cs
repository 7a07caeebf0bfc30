 
namespace Telerik.Windows.Controls.Map 
{ 
    /// <summary> 
    /// Reads KML files asynchronously and returns a list of records containing the locations and a list of attributes. 
    /// </summary> 
    public class AsyncKmlReader : AsyncFileReaderBase 
    { 
        /// <summary> 
        /// Performs asynchronously the reading operation. The file should be set first by using the Source or StreamSource properties. 
        /// </summary> 
        public override int ReadAsync() 
        { 
            return this.ReadAsync(null); 
        } 
 
        /// <summary> 
        /// Performs asynchronously the reading operation. The file should be set first by using the Source or StreamSource properties. 
        /// </summary> 
        /// <param name="userState">The user state.</param> 
        public override int ReadAsync(object userState) 
        { 
            // -1 is returned when CanReadAsync refuses, and also when no source is set, so callers
            // must check it before using it as a reader id.
            if (this.CanReadAsync(userState)) 
            {                
                BackgroundKmlReaderParameters parameters = new BackgroundKmlReaderParameters(); 
                parameters.UserState = userState; 
                this.SetBaseParameters(parameters); 
                // RequestCacheLevel is copied separately, after the common base settings.
                parameters.RequestCacheLevel = this.RequestCacheLevel; 
 
                return this.ReadAsyncBegin(parameters); 
            } 
 
            return -1; 
        } 
 
        private void AddReader(BackgroundReaderBaseParameters parameters) 
        { 
            // A fresh background reader is made per call, so concurrent reads do not share record
            // or cancellation state.
            BackgroundMapShapeDataReader backgroundReader = new BackgroundKmlStreamReader(); 
            parameters.BackgroundReader = backgroundReader; 
            this.RegisterBackgroundReader(parameters); 
        } 
 
        private int ReadAsyncBegin(BackgroundKmlReaderParameters parameters) 
        { 
            var uri = parameters.Source; 
            bool hasUri = uri != null; 
            // Either a Source uri or a StreamSource must be set.
            if (!hasUri && parameters.StreamSource == null) 
            { 
                return -1; 
            } 
 
            this.AddReader(parameters); 
            // The reader is registered first so that its ReaderId exists before the read starts.
            parameters.BackgroundReader.ReadAsync(parameters); 
            return parameters.ReaderId; 
        } 
    }     
} 
