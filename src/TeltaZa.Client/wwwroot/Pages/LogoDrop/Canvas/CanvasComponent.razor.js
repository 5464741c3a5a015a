// Logo drop preview: the garment image, then the logo centred on its chest, `scale` percent of a
// third of the canvas width wide. A garment image that does not load leaves a plain background.
function load(src) {
    return new Promise(resolve => {
        if (!src) { resolve(null); return; }
        const image = new Image();
        image.onload = () => resolve(image);
        image.onerror = () => resolve(null);
        image.src = src;
    });
}

export function clear(canvas) {
    canvas.getContext("2d").clearRect(0, 0, canvas.width, canvas.height);
}

export async function draw(canvas, garmentSrc, logoSrc, scale) {
    const [garment, logo] = await Promise.all([load(garmentSrc), load(logoSrc)]);
    const context = canvas.getContext("2d");
    clear(canvas);
    if (garment) context.drawImage(garment, 0, 0, canvas.width, canvas.height);
    if (logo) {
        const width = canvas.width / 3 * scale / 100;
        const height = width * logo.naturalHeight / logo.naturalWidth;
        context.drawImage(logo, (canvas.width - width) / 2, canvas.height * 0.3, width, height);
    }
}
