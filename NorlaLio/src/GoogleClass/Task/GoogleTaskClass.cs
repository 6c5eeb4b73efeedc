namespace NorlaLio.GoogleClass.Task {
    using System;
    using System.Collections.Generic;
    /**
     *  OBJECT GoogleTaskClass
     */
    public class GoogleTaskClass: GoogleJsonRequestClass {

    }
}
