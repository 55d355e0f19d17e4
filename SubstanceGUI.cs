/*
 * Lets the player repaint six rotating spacecraft by editing a procedural material's exposed
 * inputs in an on-screen window. Start takes the material from the preview object's renderer and
 * caches its property descriptions. OnGUI draws one control per property and writes changed values
 * back, and it also draws six numbered buttons that swap the active model. DeactivateSpacecrafts
 * replaces both the material and the cached descriptions, so the window and icon tints follow the
 * last chosen model.
 */
using UnityEngine;
using System;

public class SubstanceGUI : MonoBehaviour {
	
	
	
	/// <summary>
	/// Its renderer's shared material must be a ProceduralMaterial; the model buttons later assign
	/// the chosen model's material to it.
	/// </summary>
	public Transform previewMaterial;
	/// <summary>
	/// Needs at least six entries, because the loops index 0 to 5; model n is at index n - 1.
	/// </summary>
	public Transform[] spacecrafts;
	public GUITexture[] craftIcons;
	private ProceduralPropertyDescription[] curProperties;
	private ProceduralMaterial SpacecraftSubstance;
	public Texture2D colorPicker;
	
	private Rect _mainGuiRect;
	private Vector2 _scrollVal;
	int _curModel = 3;//default to model 3
	
	void Start () {
		SpacecraftSubstance = previewMaterial.GetComponent<Renderer>().sharedMaterial as ProceduralMaterial;
		curProperties = SpacecraftSubstance.GetProceduralPropertyDescriptions();
		manageIconColors();
		
	}
	
	void OnGUI(){
		// Pins a 300-pixel-wide, full-height window to the right edge, for example at x = 980 on a
		// 1280-wide screen; y is carried over from the previous rect.
		_mainGuiRect = new Rect(Screen.width-300,_mainGuiRect.y,300,Screen.height);
		if(SpacecraftSubstance){
			GUI.Window(0,_mainGuiRect,VehiclePropertiesGUI,"Spacecraft Paint");
		}else{
			Debug.LogWarning("Cant find a substance on this Transform: "+previewMaterial.name);
		}
		
		// Six 56 by 62 buttons, 60 pixels apart from x = 100 and 67 pixels above the bottom. Each
		// sets the model number before DeactivateSpacecrafts runs, so the swap finds the right
		// child.
		if (GUI.Button (new Rect (100,Screen.height-67,56,62), "1")) {
			_curModel = 1;
			DeactivateSpacecrafts();
			// Runs after the swap, so the preview gets the newly chosen model's material.
			previewMaterial.GetComponent<Renderer>().material = SpacecraftSubstance;
		}
		if (GUI.Button (new Rect (160,Screen.height-67,56,62), "2")) {
			_curModel = 2;
			DeactivateSpacecrafts();
			previewMaterial.GetComponent<Renderer>().material = SpacecraftSubstance;
		}
		if (GUI.Button (new Rect (220,Screen.height-67,56,62), "3")) {
			_curModel = 3;
			DeactivateSpacecrafts();
			previewMaterial.GetComponent<Renderer>().material = SpacecraftSubstance;
		}
		if (GUI.Button (new Rect (280,Screen.height-67,56,62), "4")) {
			_curModel = 4;
			DeactivateSpacecrafts();
			previewMaterial.GetComponent<Renderer>().material = SpacecraftSubstance;
		}
		if (GUI.Button (new Rect (340,Screen.height-67,56,62), "5")) {
			_curModel = 5;
			DeactivateSpacecrafts();
			previewMaterial.GetComponent<Renderer>().material = SpacecraftSubstance;
		}
		if (GUI.Button (new Rect (400,Screen.height-67,56,62), "6")) {
			_curModel = 6;
			DeactivateSpacecrafts();
			previewMaterial.GetComponent<Renderer>().material = SpacecraftSubstance;
		}
		
	}
	
	
	
	/// <summary>
	/// Window callback. Each control reads the current value and writes back only when the control
	/// changed it. Floats without a range get no control.
	/// </summary>
	void VehiclePropertiesGUI(int guiID){
		
		_scrollVal = GUILayout.BeginScrollView(_scrollVal);
		for(int i=0;i<curProperties.Length;i++){
			var myProperty = curProperties[i];
			
			if(curProperties[i].type == ProceduralPropertyType.Float){//Slider for float
				if (myProperty.hasRange == true){
					GUILayout.Label(myProperty.name);
					float valLastFrame = SpacecraftSubstance.GetProceduralFloat(myProperty.name);
					float curVal = valLastFrame;
					curVal = GUILayout.HorizontalSlider(curVal,myProperty.minimum,myProperty.maximum);
					if(curVal != valLastFrame){
						SpacecraftSubstance.SetProceduralFloat(myProperty.name,curVal);
					}
				}
				
			}
			
			
			else if(curProperties[i].type == ProceduralPropertyType.Color4 ){ //Colorpicker
				GUILayout.Label(myProperty.name);
				Color valLastFrame = SpacecraftSubstance.GetProceduralColor(myProperty.name);
				Color curVal = valLastFrame;
				
				// The rect of the label just drawn, used as the origin when mapping clicks onto
				// the picker image.
				Rect pickerRect = GUILayoutUtility.GetLastRect();
				
				
				
				if(GUILayout.RepeatButton(colorPicker)){
					Vector2 clickPos = Event.current.mousePosition;
					// Maps the click into pixel coordinates relative to that label, shifted 10
					// left and 5 down. Convert.ToInt32 rounds to nearest, with halves going to
					// even.
					float x = clickPos.x-pickerRect.x-10;
					float y = (clickPos.y-pickerRect.y+5);
					
					int pickX = Convert.ToInt32(x);
					int pickY = Convert.ToInt32(y);
					
					// The row is negated, so GetPixel resolves it through the texture's wrap mode.
					Color colorClicked = colorPicker.GetPixel(pickX,-pickY);
					curVal = colorClicked;
					
				}
				
				
				if(curVal != valLastFrame){
					SpacecraftSubstance.SetProceduralColor(myProperty.name,curVal);
				}
				
			}
			
			else if(curProperties[i].type == ProceduralPropertyType.Enum ){ //Grid
				GUILayout.Label(myProperty.name);
				int valLastFrame = SpacecraftSubstance.GetProceduralEnum(myProperty.name);
				int curVal = valLastFrame;
				curVal = GUILayout.SelectionGrid(curVal,myProperty.enumOptions,1);
					if(curVal != valLastFrame){
					SpacecraftSubstance.SetProceduralEnum(myProperty.name,curVal);
				}
				
			}
			
		}
		
		// Runs on every window pass, whether or not anything changed.
		SpacecraftSubstance.RebuildTextures();
		GUILayout.EndScrollView();
	}
	
	void DeactivateSpacecrafts(){
		for(int i=0; i<6; i++){
			spacecrafts[i].gameObject.SetActiveRecursively(false);
		}
		// Written before the reassignment below, so it lands on the substance held until now.
		SpacecraftSubstance.SetProceduralFloat(  "Select_Model", _curModel);
		// For example, model 4 looks up the child Spacecraft04 under spacecrafts[3].
		SpacecraftSubstance = spacecrafts[_curModel-1].FindChild("Spacecraft0"+_curModel).GetComponent<Renderer>().sharedMaterial as ProceduralMaterial;
		curProperties = SpacecraftSubstance.GetProceduralPropertyDescriptions();
		spacecrafts[_curModel-1].gameObject.SetActiveRecursively(true);
	}
	
	void Update () {
		RotateObjects();
		manageIconColors();
	}
	
	/// <summary>
	/// Every icon gets the glass colour, then the selected model's icon gets the parts colour;
	/// model 3 tints craftIcons[2].
	/// </summary>
	void manageIconColors(){
		Color craftsColor = SpacecraftSubstance.GetProceduralColor("Parts_Color");
		Color glassColor = SpacecraftSubstance.GetProceduralColor("Glass_Color");
		for(int i=0; i<6; i++){
			craftIcons[i].color = glassColor;	
		}
		craftIcons[_curModel-1].color = craftsColor;
	}
	
	void RotateObjects(){
		float rotSpeed = 15f;
		for( int i=0; i<6; i++){
			spacecrafts[i].transform.Rotate(0, rotSpeed * Time.deltaTime, 0);
		}
		previewMaterial.transform.Rotate(0, rotSpeed * Time.deltaTime, 0);
	}
	
	
}
