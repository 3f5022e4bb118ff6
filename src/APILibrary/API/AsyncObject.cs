/*
 * Carries a web request together with a wait handle and the call's outcome and description.
 */
using System;
using System.Threading;
using System.Net;

namespace TALRORO.APILibrary.API
{
    class AsyncObject
    {
        public WebRequest webRequest { get; set; }

        public EventWaitHandle wait { get; set; }

        public bool Result { get; set; }

        public String Description { get; set; }

    }
}
