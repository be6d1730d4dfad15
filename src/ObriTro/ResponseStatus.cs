/*
 * Holds a status code, message and time; the empty constructor sets UNKNOWN, so an unfilled status
 * reads as UNKNOWN.
 */
using UnityEngine;
namespace ObriTro
{
    public class ResponseStatus
    {
        public StatusCode status_no;
        public string status_message;
        public double time;

        public ResponseStatus ()
        {
            status_no = StatusCode.UNKNOWN;
        }

        public ResponseStatus (StatusCode code, string msg)
        {
            status_no = code;
            status_message = msg;
        }
    }

}
