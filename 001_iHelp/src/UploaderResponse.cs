/*
 * Carries an upload outcome: a success flag, a message, and any caught exception.
 */
using System;

namespace iHelp {

    class UploaderResponse {

        public bool Success { get; set; }

        public string Message { get; set; }

        public Exception Error { get; set; }

    }
}
