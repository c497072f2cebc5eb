/*
 * Shows one particle-system movie as the only child of this object. The movie's name is kept in a
 * static field, so a newly loaded scene restores the last movie instead of its default one.
 */
using UnityEngine;

public class MovieControll : MonoBehaviour {
	public static MovieControll instance;
	public ParticleSystem movie;
	static string currentMovie=null;
	void Awake() {
		instance=this;
		if (currentMovie!=null && currentMovie!=movie.name) {
			LoadMovie(currentMovie);
			} else {ShowMovie();}
		}
	public void LoadMovie(string movieName) {
		if (movie && movie.name==movieName) {
			Debug.Log("Movie "+movieName+" is currently playing...");
			return;
			}
		// If the load fails, movie is left null and the old children stay on screen.
		movie=Resources.Load("Movies/"+movieName,typeof(ParticleSystem)) as ParticleSystem;
		if (movie) {
			ShowMovie();
		} else { Debug.LogWarning("Can'n load movie from resourses/ Movie name is "+movieName);}
	}
	public	void ChangeMovie(ParticleSystem toMovie) {
		movie = toMovie;
		ShowMovie();
	}
	void ShowMovie() {
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
			}
	currentMovie=movie.name;
		(Instantiate(movie.transform, transform.position, transform.rotation) as Transform).parent=transform;
	}
}
