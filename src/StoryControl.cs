using UnityEngine;

public class StoryControl : MonoBehaviour {
	public UILabel content;
	public StoryBroadControl[] storybroad1;
	int step;
	float boardTimer ;
	// Use this for initialization
	void Start () {
		print("Start");
	}



void OnClick ()
	{
print("hhh");
	}


	// Update is called once per frame
	void Update () {
        boardTimer -= Time.deltaTime;
        // A click finishes the current board at once and starts the next. After the last board, it
        // loads the map.
        if (Input.GetMouseButtonUp(0) && step > 0)
        {
            if (step < storybroad1.Length)
            {
                storybroad1[step - 1].Finish();
                boardTimer = 0;
            }
            else
            {
				print("hhh");
                Application.LoadLevel("Map");
            }

        }
        // boardTimer starts at 0, so board 0 plays on the first frame. Each later board follows after 6
        // seconds.
        if (boardTimer <= 0  && step < storybroad1.Length)
        {
            storybroad1[step].Play();
			content.text = LangueControl.GetStoryLine(step);
            boardTimer = 6;
			step++;
			// Once the fifth board starts, the first three are hidden, so at least three boards
			// are needed.
			if(step > 4){
				storybroad1[0].gameObject.SetActive(false);
				storybroad1[1].gameObject.SetActive(false);
				storybroad1[2].gameObject.SetActive(false);
			}
        }
	}
}
