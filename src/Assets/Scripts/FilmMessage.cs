/*
 * Declares an empty Unity component with no fields or behaviour.
 */
using UnityEngine;
using System.Xml.Serialization;




public class FilmMessage : MonoBehaviour {

}
