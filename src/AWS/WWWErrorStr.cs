/*
 * Holds the WWW error text that AWSElasticReponse matches to detect a failed connection.
 */
using UnityEngine;

namespace Fenrivel.AWS
{
    public class WWWErrorStr
    {
        public static readonly string m_couldNotConnect = "couldn't connect to host";
    }
}
