using Fenrivel.Level;
using UnityEngine;

namespace Fenrivel.Enviroment
{
    /// <summary>
    /// Turns this object about the y axis to match the current track block, leaving the x and z
    /// angles as they are.
    /// </summary>
    public class BlockLightController : MonoBehaviour
    {
        public LevelConstructor m_levelConstructor;
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (m_levelConstructor != null)
            {
                // Null between blocks, in which case the last rotation is kept.
                InstanceBlockInfo current = m_levelConstructor.m_currentInstantBlockInfo;
                if (current != null)
                {
                    // follows the current active block for lighting purpose.
                    Vector3 rotation = current.m_instance.transform.eulerAngles;

                    Vector3 newRotation = transform.eulerAngles;
                    newRotation.y = rotation.y;

                    transform.eulerAngles = newRotation;
                }
            }

        }
    }
}
