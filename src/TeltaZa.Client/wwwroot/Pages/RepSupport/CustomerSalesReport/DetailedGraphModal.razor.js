// The account year-over-year modal's helpers: a chart's svg markup for the PDF export, and saving
// the exported file.

// The outer markup of the first <svg> inside the element with that id, or "" when there is none.
export function getGraphElementChildSVG(elementId) {
    const svg = document.getElementById(elementId)?.querySelector('svg');
    return svg ? svg.outerHTML : '';
}

// Offers the Base64 content as a download named fileName.
export function saveAsFile(fileName, base64Content) {
    const link = document.createElement('a');
    link.download = fileName;
    link.href = 'data:application/octet-stream;base64,' + base64Content;
    document.body.appendChild(link);
    link.click();
    link.remove();
}
