using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Ovo je klasa koja sluzi za "Cross promo" u igrama.
/// Cross promo je opcija u menu-u gde korisnik moze da preusmeri na stranicu od raznih vrsti  https://www.facebook.com/ ili neki drugi link.
/// </summary>
public class CrossPromoSingleField : MonoBehaviour
{
    public TextMeshProUGUI gameName; // Ime igre
    public Image icon; // Image , odnosno Icon igrice
    public Button button; // Dugme koje preusmerava na link

    public string urlButton; // URL link od icon-e i punog neba
    public string fileName; // Naziv od slike koja nam je potrebna
    public CrossPromoItem.CrossData crossData; // Cross Data instanca

    private void OnEnable()
    {
        button.onClick.AddListener(ClickButton); // Dodajemo funkciju OnCLick za dugme
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(ClickButton); // Uklanjamo funkciju OnCLick za dugme
    }

    private void ClickButton()
    {
        crossData.OpenLink(); // Otvaramo link koji je vezan za ovu crossData instancu
    }

    public void SetUp()
    {
        SetUpGameName(crossData.GetName()); // Postavljamo ime igre u zavisnosti od crossData instance
        SetUpFileName(crossData.fileName); // Postavljamo naziv fajla za slike u zavisnosti od crossData instance
    }

    public void SetUpGameName(string arg)
    {
        gameName.text = arg; // Postavljamo ime igre
    }

    public void SetUpFileName(string arg)
    {
        fileName = arg; // Postavljamo naziv fajla

        SetUpIcon(); // Postavljamo ikonicu odnosno sliku
    }

    private void SetUpIcon() // Postavljanje slike za cross promo
    {
        string fileNameWithExtension = fileName + ".png"; // Dodaje ekstenziju ".png" na kraj imena fajla koji nam je dat.

        // Ucitava teksturu sa odredjene putanje
        Texture2D texture = LoadTextureFromFile(Constants.dirPathCrossPromo + fileNameWithExtension);

        // Proverava da li je tekstura null
        if (texture == null)
        {
            // Ako nema slike, onda se iskljucuje ovaj game object i vraca se. Ako ga ne istkljucimo, onda ce biti puna slika koja je prazna, odnosno bela od boje, koja ce se iscrtacati u layoutu
            gameObject.SetActive(false);
            return;
        }

        // Kreira Sprite iz teksture
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(texture.width / 2, texture.height / 2));

        // Postavlja kreirani Sprite kao sprite za Image komponentu
        icon.sprite = sprite;
    }

    private Texture2D LoadTextureFromFile(string filePath) // Ucitavamo texture slike sa putanje
    {
        Texture2D texture = null;

        // Provera da li fajl postoji
        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath); // Učitavanje podataka slike iz fajla

            texture = new Texture2D(2, 2); // Kreiranje nove teksture
            texture.LoadImage(fileData); // Učitavanje podataka slike u teksturu
        }
        else
        {
            Debug.LogError("ne postoji slika na putanji: " + filePath);
            texture = Resources.Load<Texture2D>("BackUpCross/" + fileName); // Ako nema slike onda ubacujemo backup sliku
        }

        return texture;
    }
}
