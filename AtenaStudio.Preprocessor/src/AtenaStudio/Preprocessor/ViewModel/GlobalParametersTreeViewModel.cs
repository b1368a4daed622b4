/*
 * Exposes DataCenter's global parameters collection to a view. The constructor subscribes to
 * nothing, so there are no handlers to detach.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Collections;

namespace AtenaStudio.Preprocessor.ViewModel {
    public class GlobalParametersTreeViewModel : ObservableObject {
        public GlobalParametersTreeViewModel() {

        }

        public GlobalParametersCollection GlobalParameters {
            get {
                return DataCenter.Instance.GlobalParameters;
            }
        }

    }
}
