using UnityEngine;

// The hand of the battle hints: it taps at a slot, holds on it, or drags from one slot to another again and again
// (one drag every moveTime seconds) until it is hidden.
public class TutorialHandHelper : MonoBehaviour {

  public Animator animator;
  public float moveTime = 1.0f;

  private Vector3 from;
  private Vector3 to;
  private bool moving;
  private float elapsed;

  public void show(Vector3 position) {
    point(position, false);
  }

  public void showHold(Vector3 position) {
    point(position, true);
  }

  public void showMoving(Vector3 from, Vector3 to) {
    point(from, true);
    this.from = from;
    this.to = to;
    elapsed = 0f;
    moving = true;
  }

  public void hide() {
    moving = false;
    gameObject.SetActive(false);
  }

  private void point(Vector3 position, bool hold) {
    moving = false;
    transform.position = position;
    gameObject.SetActive(true);
    if (animator != null) {
      animator.SetBool("hold", hold);
    }
  }

  void Update() {
    if (moving) {
      elapsed += Time.deltaTime;
      transform.position = Vector3.Lerp(from, to, (elapsed % moveTime) / moveTime);
    }
  }
}
